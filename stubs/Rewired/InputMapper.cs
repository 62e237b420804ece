// Stand-in for the Rewired input library (Rewired namespace): InputMapper, which listens for the
// next element pressed on the controller of the map being edited (through ReInput.SetElementValue),
// finds the bindings it conflicts with and really rewrites the map.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rewired
{
    public sealed class InputMapper
    {
        public enum ConflictResponse
        {
            Cancel,
            Replace,
            Add,
            Ignore
        }

        private static readonly List<InputMapper> listening = new List<InputMapper>();

        private Assignment pending;

        public InputMapper()
        {
            options = new Options();
        }

        public Options options { get; set; }
        public Context mappingContext { get; private set; }

        public event Action<StartedEventData> StartedEvent;
        public event Action<InputMappedEventData> InputMappedEvent;
        public event Action<ConflictFoundEventData> ConflictFoundEvent;

        public bool Start(Context context)
        {
            if (context == null || context.controllerMap == null || ReInput.mapping.GetAction(context.actionId) == null)
            {
                return false;
            }
            Stop();
            mappingContext = context;
            listening.Add(this);
            if (StartedEvent != null)
            {
                StartedEvent(new StartedEventData(this));
            }
            return true;
        }

        public void Stop()
        {
            listening.Remove(this);
            pending = null;
        }

        public void RemoveAllEventListeners()
        {
            StartedEvent = null;
            InputMappedEvent = null;
            ConflictFoundEvent = null;
        }

        internal static void StopAll()
        {
            listening.Clear();
        }

        internal static void OnElementActivated(Controller controller, int element, float value)
        {
            foreach (InputMapper mapper in listening.ToList())
            {
                if (listening.Contains(mapper) && mapper.pending == null)
                {
                    mapper.Consider(controller, element, value);
                }
            }
        }

        private class Assignment
        {
            public ControllerMap map;
            public int actionId;
            public int element;
            public AxisRange range;
            public Pole pole;
            public List<ActionElementMap> conflicts;
        }

        private void Consider(Controller controller, int element, float value)
        {
            Context context = mappingContext;
            ControllerMap map = context.controllerMap;
            if (map.controller != controller)
            {
                return;
            }
            bool isAxis = controller.elements.IsAxis(element);
            if (isAxis)
            {
                string name = controller.elements.NameOf(element);
                if (!options.allowAxes
                    || (controller.type == ControllerType.Mouse && name == Mouse.XAxis && options.ignoreMouseXAxis)
                    || (controller.type == ControllerType.Mouse && name == Mouse.YAxis && options.ignoreMouseYAxis))
                {
                    return;
                }
            }
            InputAction action = ReInput.mapping.GetAction(context.actionId);
            Assignment a = new Assignment { map = map, actionId = action.id, element = element };
            a.pole = context.actionRange == AxisRange.Negative ? Pole.Negative : Pole.Positive;
            if (!isAxis || (action.type == InputActionType.Axis && context.actionRange == AxisRange.Full))
            {
                a.range = AxisRange.Full;
            }
            else
            {
                a.range = value > 0f ? AxisRange.Positive : AxisRange.Negative;
            }
            a.conflicts = options.checkForConflicts ? FindConflicts(a) : new List<ActionElementMap>();
            if (a.conflicts.Count == 0)
            {
                Assign(a);
                return;
            }
            pending = a;
            bool isProtected = a.conflicts.Any(IsProtected);
            ConflictFoundEventData data = new ConflictFoundEventData(this, isProtected, response => Respond(a, response));
            if (ConflictFoundEvent != null)
            {
                ConflictFoundEvent(data);
            }
            else
            {
                Respond(a, isProtected ? ConflictResponse.Cancel : ConflictResponse.Replace);
            }
        }

        // The answer to a conflict may come at once or later; it applies to the pending input only.
        private void Respond(Assignment a, ConflictResponse response)
        {
            if (pending != a)
            {
                return;
            }
            pending = null;
            if (response == ConflictResponse.Cancel)
            {
                Stop();
            }
            else if (response == ConflictResponse.Replace)
            {
                foreach (ActionElementMap conflict in a.conflicts.Where(c => !IsProtected(c)))
                {
                    conflict.controllerMap.Remove(conflict);
                }
                Assign(a);
            }
            else if (response == ConflictResponse.Add)
            {
                Assign(a);
            }
        }

        private void Assign(Assignment a)
        {
            ActionElementMap replaced = mappingContext.actionElementMapToReplace;
            if (replaced != null)
            {
                a.map.Remove(replaced);
            }
            ActionElementMap created = a.map.Add(a.actionId, a.element, a.range, a.pole, false);
            Stop();
            if (InputMappedEvent != null)
            {
                InputMappedEvent(new InputMappedEventData(this, created));
            }
        }

        // Bindings of the same element (overlapping axis halves) on the same device, in the maps
        // whose category the edited map's category checks, of this player or of every player.
        private List<ActionElementMap> FindConflicts(Assignment a)
        {
            CategoryDef category = ReInput.Category(a.map.categoryId);
            List<Player> players = new List<Player> { a.map.player };
            if (options.checkForConflictsWithAllPlayers)
            {
                players.AddRange(ReInput.AllPlayers.Where(p => p.id != ReInput.SystemPlayerId && p != a.map.player));
            }
            List<ActionElementMap> conflicts = new List<ActionElementMap>();
            foreach (Player player in players)
            {
                foreach (ControllerMap map in player.controllers.maps.active)
                {
                    CategoryDef other = ReInput.Category(map.categoryId);
                    if (map.controller != a.map.controller || !category.checkConflictsWith.Contains(other.name))
                    {
                        continue;
                    }
                    conflicts.AddRange(map.elementMaps.Where(m => m != mappingContext.actionElementMapToReplace
                        && m.elementIdentifierId == a.element
                        && (m.axisRange == AxisRange.Full || a.range == AxisRange.Full || m.axisRange == a.range)));
                }
            }
            return conflicts;
        }

        private static bool IsProtected(ActionElementMap map)
        {
            InputAction action = ReInput.mapping.GetAction(map.actionId);
            CategoryDef category = ReInput.Category(map.controllerMap.categoryId);
            return (action != null && !action.userAssignable) || !category.userAssignable;
        }

        /// <summary>
        /// Mapping here listens until Stop or an assignment ends it. Real Rewired's Options also
        /// carry a timeout after which mapping stops on its own, and an allowButtons switch; this
        /// stub has neither, so it never times out and always accepts buttons.
        /// </summary>
        public class Options
        {
            public bool checkForConflicts { get; set; } = true;
            public bool checkForConflictsWithAllPlayers { get; set; }
            public bool ignoreMouseXAxis { get; set; } = true;
            public bool ignoreMouseYAxis { get; set; } = true;
            // Key combinations are not modelled: every key maps alone, whatever this says.
            public bool allowKeyboardKeysWithModifiers { get; set; } = true;
            public bool allowAxes { get; set; } = true;
        }

        public class Context
        {
            public int actionId { get; set; }
            public ControllerMap controllerMap { get; set; }
            public AxisRange actionRange { get; set; }
            public ActionElementMap actionElementMapToReplace { get; set; }

            public string actionName
            {
                get
                {
                    InputAction action = ReInput.mapping.GetAction(actionId);
                    return action != null ? action.name : null;
                }
            }
        }

        public class StartedEventData
        {
            internal StartedEventData(InputMapper inputMapper)
            {
                this.inputMapper = inputMapper;
            }

            public InputMapper inputMapper { get; private set; }
        }

        public class InputMappedEventData
        {
            internal InputMappedEventData(InputMapper inputMapper, ActionElementMap actionElementMap)
            {
                this.inputMapper = inputMapper;
                this.actionElementMap = actionElementMap;
            }

            public InputMapper inputMapper { get; private set; }
            public ActionElementMap actionElementMap { get; private set; }
        }

        public class ConflictFoundEventData
        {
            internal ConflictFoundEventData(InputMapper inputMapper, bool isProtected, Action<ConflictResponse> responseCallback)
            {
                this.inputMapper = inputMapper;
                this.isProtected = isProtected;
                this.responseCallback = responseCallback;
            }

            public InputMapper inputMapper { get; private set; }
            public bool isProtected { get; private set; }
            public Action<ConflictResponse> responseCallback { get; private set; }
        }
    }
}
