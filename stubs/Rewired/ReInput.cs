// Stand-in for the Rewired input library (Rewired namespace): ReInput, the entry point. Players 0-3
// and the SystemPlayer, actions, maps and input behaviours come from the shipped input configuration
// (StreamingAssets/RewiredInput.json). The keyboard and the mouse always exist; joysticks come and go.
// Host-facing calls: SetElementValue (a key or button pressed, an axis moved), ConnectJoystick and
// DisconnectJoystick.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    /// <summary>
    /// Keeps all library state in static fields. Init fills them on the first access through any
    /// helper property, and Shutdown or an engine reset clears them so that the next access
    /// reloads. Unlike Rewired, no running InputManager is needed before ReInput can be used. Host
    /// calls write element states and queue connection events, which RaiseControllerEvents delivers
    /// in order when the InputManager's update calls it.
    /// </summary>
    public static class ReInput
    {
        public const string ConfigurationFileName = "RewiredInput.json";
        public const int SystemPlayerId = 9999999;

        private static bool initialized;
        private static RewiredConfig config;
        private static List<InputAction> actions;
        private static Keyboard keyboard;
        private static Mouse mouse;
        private static List<Joystick> joysticks;
        private static int nextJoystickId;
        private static List<Player> allPlayers;
        private static Player systemPlayer;
        private static Controller lastActiveController;
        private static readonly List<Action> pendingEvents = new List<Action>();

        private static readonly PlayerHelper playerHelper = new PlayerHelper();
        private static readonly ControllerHelper controllerHelper = new ControllerHelper();
        private static readonly MappingHelper mappingHelper = new MappingHelper();
        private static readonly Data.UserDataStore dataStore = new Data.UserDataStore();

        static ReInput()
        {
            Engine.ResetHooks += OnEngineReset;
        }

        public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;
        public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent;

        public static PlayerHelper players { get { Init(); return playerHelper; } }
        public static ControllerHelper controllers { get { Init(); return controllerHelper; } }
        public static MappingHelper mapping { get { Init(); return mappingHelper; } }
        public static Data.UserDataStore userDataStore { get { Init(); return dataStore; } }

        // HOST: sets an element of a device (value 1/0 for a button or key, -1..1 for a stick or
        // trigger axis, a per-frame delta for the mouse axes). The game sees it from the next frame.
        public static void SetElementValue(ControllerType type, int controllerId, string elementName, float value)
        {
            Init();
            Controller controller = FindController(type, controllerId);
            if (controller == null || !controller.isConnected)
            {
                throw new ArgumentException("Rewired: no connected " + type + " with id " + controllerId);
            }
            int element = controller.elements.IndexOf(elementName);
            if (element < 0)
            {
                throw new ArgumentException("Rewired: " + type + " has no element named " + elementName);
            }
            bool wasActive = Controller.Pressed(controller.states[element].Raw);
            controller.states[element].Set(value, Time.frameCount);
            if (value != 0f)
            {
                lastActiveController = controller;
            }
            if (!wasActive && Controller.Pressed(value))
            {
                InputMapper.OnElementActivated(controller, element, value);
            }
        }

        // HOST: plugs in a joystick (ids count up from 0); ControllerConnectedEvent follows in Rewired's
        // next update, as the device is found there.
        public static Joystick ConnectJoystick(string name)
        {
            Init();
            Joystick joystick = new Joystick(nextJoystickId++, name, Elements(ControllerType.Joystick));
            joysticks.Add(joystick);
            pendingEvents.Add(() => ControllerConnectedEvent?.Invoke(new ControllerStatusChangedEventArgs(joystick)));
            return joystick;
        }

        // HOST: unplugs a joystick: it leaves every player at once; ControllerDisconnectedEvent follows in
        // Rewired's next update.
        public static void DisconnectJoystick(int joystickId)
        {
            Init();
            Joystick joystick = joysticks.FirstOrDefault(j => j.id == joystickId);
            if (joystick == null)
            {
                throw new ArgumentException("Rewired: no joystick with id " + joystickId);
            }
            foreach (Player player in allPlayers)
            {
                player.controllers.Remove(joystick);
            }
            joysticks.Remove(joystick);
            joystick.isConnected = false;
            if (lastActiveController == joystick)
            {
                lastActiveController = null;
            }
            pendingEvents.Add(() => ControllerDisconnectedEvent?.Invoke(new ControllerStatusChangedEventArgs(joystick)));
        }

        // Rewired's update (the InputManager's Update) raises the connection events of the devices
        // plugged or unplugged since the last one.
        internal static void RaiseControllerEvents()
        {
            List<Action> events = new List<Action>(pendingEvents);
            pendingEvents.Clear();
            foreach (Action raise in events)
            {
                raise();
            }
        }

        internal static void Init()
        {
            if (initialized)
            {
                return;
            }
            initialized = true;
            try
            {
                config = RewiredConfig.Load(Path.Combine(Application.streamingAssetsPath, ConfigurationFileName));
                actions = config.actions.Select(a => new InputAction(a.id, a.name, EnumText.Parse<InputActionType>(a.type),
                    CategoryId(a.category), a.behavior, a.userAssignable)).ToList();
                keyboard = new Keyboard(Elements(ControllerType.Keyboard));
                mouse = new Mouse(Elements(ControllerType.Mouse));
                joysticks = new List<Joystick>();
                nextJoystickId = 0;
                lastActiveController = null;
                allPlayers = config.players.Select(p => new Player(p)).ToList();
                systemPlayer = allPlayers.First(p => p.id == SystemPlayerId);
                foreach (PlayerDef def in config.players)
                {
                    Player player = allPlayers.First(p => p.id == def.id);
                    foreach (string type in def.controllers)
                    {
                        player.controllers.AddController(EnumText.Parse<ControllerType>(type), 0, false);
                    }
                }
            }
            catch
            {
                initialized = false;
                throw;
            }
        }

        // Forgets all state (called when the last Rewired.InputManager goes); the next use reloads.
        internal static void Shutdown()
        {
            InputMapper.StopAll();
            pendingEvents.Clear();
            initialized = false;
        }

        // The engine's fresh start: no objects remain, so neither do their event handlers.
        private static void OnEngineReset()
        {
            Shutdown();
            InputManager.ForgetAll();
            ControllerConnectedEvent = null;
            ControllerDisconnectedEvent = null;
        }

        internal static RewiredConfig Config { get { Init(); return config; } }
        internal static IList<Player> AllPlayers { get { Init(); return allPlayers; } }

        internal static ElementsDef Elements(ControllerType type)
        {
            ElementsDef elements;
            if (!Config.controllers.TryGetValue(type.ToString(), out elements))
            {
                throw new InvalidOperationException("Rewired: the configuration has no elements for " + type);
            }
            return elements;
        }

        internal static int CategoryId(string name)
        {
            CategoryDef category = Config.categories.FirstOrDefault(c => c.name == name);
            return category != null ? category.id : -1;
        }

        internal static CategoryDef Category(int id)
        {
            return Config.categories.FirstOrDefault(c => c.id == id);
        }

        internal static Controller FindController(ControllerType type, int id)
        {
            Init();
            if (type == ControllerType.Keyboard)
            {
                return id == 0 ? keyboard : null;
            }
            if (type == ControllerType.Mouse)
            {
                return id == 0 ? mouse : null;
            }
            if (type == ControllerType.Joystick)
            {
                return joysticks.FirstOrDefault(j => j.id == id);
            }
            return null;
        }

        internal static ControllerMap BuildMap(Player player, ControllerType type, MapDef def)
        {
            int categoryId = CategoryId(def.category);
            int layoutId = Config.layouts.IndexOf(def.layout);
            if (categoryId < 0 || layoutId < 0)
            {
                throw new InvalidOperationException("Rewired: unknown map category or layout " + def.category + "/" + def.layout);
            }
            ControllerMap map = new ControllerMap(player, type, categoryId, layoutId);
            map.enabled = def.enabled;
            ElementsDef elements = Elements(type);
            foreach (BindingDef b in def.bindings)
            {
                int actionId = mappingHelper.GetActionId(b.action);
                int elementId = elements.IndexOf(b.element);
                if (actionId < 0 || elementId < 0)
                {
                    throw new InvalidOperationException("Rewired: bad binding " + b.action + " <- " + b.element + " in " + type + "/" + def.category);
                }
                map.Add(actionId, elementId, EnumText.Parse<AxisRange>(b.range), EnumText.Parse<Pole>(b.pole), b.invert);
            }
            return map;
        }

        internal static MapDef ToMapDef(string key, ControllerMap map)
        {
            ElementsDef elements = Elements(map.controllerType);
            MapDef def = new MapDef
            {
                controller = map.controllerType.ToString(),
                controllerName = key.Substring(key.IndexOf(':') + 1),
                category = Category(map.categoryId).name,
                layout = Config.layouts[map.layoutId],
                enabled = map.enabled
            };
            foreach (ActionElementMap aem in map.elementMaps)
            {
                def.bindings.Add(new BindingDef
                {
                    action = mappingHelper.GetAction(aem.actionId).name,
                    element = elements.NameOf(aem.elementIdentifierId),
                    range = aem.axisRange.ToString(),
                    pole = aem.axisContribution.ToString(),
                    invert = aem.invert
                });
            }
            return def;
        }

        public class PlayerHelper
        {
            internal PlayerHelper()
            {
            }

            public Player SystemPlayer { get { return systemPlayer; } }

            public Player GetPlayer(int playerId)
            {
                return allPlayers.FirstOrDefault(p => p.id == playerId);
            }
        }

        public class ControllerHelper
        {
            internal ControllerHelper()
            {
            }

            public IList<Joystick> Joysticks { get { return joysticks.AsReadOnly(); } }
            public int joystickCount { get { return joysticks.Count; } }

            public Joystick GetJoystick(int joystickId)
            {
                return joysticks.FirstOrDefault(j => j.id == joystickId);
            }

            // The device that last had an element set away from rest; the keyboard until then.
            public Controller GetLastActiveController()
            {
                return lastActiveController ?? keyboard;
            }

            public bool IsControllerAssignedToPlayer(ControllerType controllerType, int controllerId, int playerId)
            {
                Player player = allPlayers.FirstOrDefault(p => p.id == playerId);
                return player != null && player.controllers.GetController(controllerType, controllerId) != null;
            }

            public bool GetAnyButton()
            {
                return AllControllers().Any(c => c.GetAnyButton());
            }

            public bool GetAnyButtonDown()
            {
                return AllControllers().Any(c => c.GetAnyButtonDown());
            }

            private static IEnumerable<Controller> AllControllers()
            {
                yield return keyboard;
                yield return mouse;
                foreach (Joystick joystick in joysticks.ToList())
                {
                    yield return joystick;
                }
            }
        }

        public class MappingHelper
        {
            internal MappingHelper()
            {
            }

            public IEnumerable<InputAction> Actions { get { return actions.ToList(); } }

            public int GetActionId(string actionName)
            {
                InputAction action = actions.FirstOrDefault(a => a.name == actionName);
                return action != null ? action.id : -1;
            }

            public InputAction GetAction(int actionId)
            {
                return actions.FirstOrDefault(a => a.id == actionId);
            }
        }
    }
}
