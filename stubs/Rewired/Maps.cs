// Stand-in for the Rewired input library (Rewired namespace): actions, input behaviours,
// controller maps and their action-element bindings, as loaded from the input configuration.
using System.Collections.Generic;
using System.Linq;

namespace Rewired
{
    public class InputAction
    {
        internal InputAction(int id, string name, InputActionType type, int categoryId, int behaviorId, bool userAssignable)
        {
            this.id = id;
            this.name = name;
            this.type = type;
            this.categoryId = categoryId;
            this.behaviorId = behaviorId;
            this.userAssignable = userAssignable;
        }

        public int id { get; private set; }
        public string name { get; private set; }
        public InputActionType type { get; private set; }
        public int categoryId { get; private set; }
        public int behaviorId { get; private set; }
        public bool userAssignable { get; private set; }
    }

    public class InputBehavior
    {
        private readonly BehaviorDef defaults;

        internal InputBehavior(BehaviorDef defaults)
        {
            this.defaults = defaults;
            Reset();
        }

        public int id { get { return defaults.id; } }
        public string name { get { return defaults.name; } }
        public float mouseXYAxisSensitivity { get; set; }

        public void Reset()
        {
            mouseXYAxisSensitivity = defaults.mouseXYAxisSensitivity;
        }
    }

    public class ControllerMap
    {
        private static int nextId;

        internal readonly List<ActionElementMap> elementMaps = new List<ActionElementMap>();

        internal ControllerMap(Player player, ControllerType controllerType, int categoryId, int layoutId)
        {
            id = nextId++;
            this.player = player;
            this.controllerType = controllerType;
            this.categoryId = categoryId;
            this.layoutId = layoutId;
            enabled = true;
        }

        public int id { get; private set; }
        public int categoryId { get; private set; }
        public int layoutId { get; private set; }
        public bool enabled { get; set; }
        public ControllerType controllerType { get; private set; }
        // Null while the map is kept for a controller the player no longer has.
        public Controller controller { get; internal set; }
        public int controllerId { get { return controller != null ? controller.id : -1; } }
        internal Player player { get; private set; }

        public IEnumerable<ActionElementMap> AllMaps
        {
            get { return elementMaps.ToList(); }
        }

        public IEnumerable<ActionElementMap> ElementMapsWithAction(int actionId)
        {
            return elementMaps.Where(m => m.actionId == actionId).ToList();
        }

        internal ActionElementMap Add(int actionId, int elementId, AxisRange axisRange, Pole pole, bool invert)
        {
            ControllerElementType elementType = ReInput.Elements(controllerType).IsAxis(elementId) ? ControllerElementType.Axis : ControllerElementType.Button;
            ActionElementMap map = new ActionElementMap(this, actionId, elementId, elementType, axisRange, pole, invert);
            elementMaps.Add(map);
            return map;
        }

        internal bool Remove(ActionElementMap map)
        {
            return elementMaps.Remove(map);
        }
    }

    public class ActionElementMap
    {
        private static int nextId;

        internal ActionElementMap(ControllerMap controllerMap, int actionId, int elementId, ControllerElementType elementType, AxisRange axisRange, Pole pole, bool invert)
        {
            id = nextId++;
            this.controllerMap = controllerMap;
            this.actionId = actionId;
            elementIdentifierId = elementId;
            this.elementType = elementType;
            this.axisRange = elementType == ControllerElementType.Button ? AxisRange.Full : axisRange;
            axisContribution = pole;
            this.invert = invert;
        }

        public int id { get; private set; }
        public ControllerMap controllerMap { get; private set; }
        public int actionId { get; private set; }
        public int elementIdentifierId { get; private set; }
        public ControllerElementType elementType { get; private set; }
        public AxisRange axisRange { get; private set; }
        public Pole axisContribution { get; private set; }
        public bool invert { get; private set; }

        // The element's name; half of an axis gets " +" or " -".
        public string elementIdentifierName
        {
            get
            {
                string name = ReInput.Elements(controllerMap.controllerType).NameOf(elementIdentifierId);
                if (axisRange == AxisRange.Positive)
                {
                    return name + " +";
                }
                if (axisRange == AxisRange.Negative)
                {
                    return name + " -";
                }
                return name;
            }
        }

        // A full-axis binding shows in a full field and in both halves; a button or half axis
        // shows in the half it drives.
        public bool ShowInField(AxisRange fieldRange)
        {
            bool fullAxis = elementType == ControllerElementType.Axis && axisRange == AxisRange.Full;
            if (fieldRange == AxisRange.Full)
            {
                return fullAxis;
            }
            if (fullAxis)
            {
                return true;
            }
            return (fieldRange == AxisRange.Positive) == (axisContribution == Pole.Positive);
        }

        // The value this binding gives its action at a frame (signed by its pole).
        internal float ValueAt(int frame)
        {
            Controller controller = controllerMap.controller;
            float raw = controller.ValueAt(elementIdentifierId, frame);
            float v;
            if (elementType == ControllerElementType.Button)
            {
                v = Controller.Pressed(raw) ? 1f : 0f;
            }
            else
            {
                // Axis values are used raw here, with no dead zone or other calibration; real
                // Rewired applies a joystick's axis calibration before the value reaches an
                // action.
                if (axisRange == AxisRange.Positive)
                {
                    v = raw > 0f ? raw : 0f;
                }
                else if (axisRange == AxisRange.Negative)
                {
                    v = raw < 0f ? -raw : 0f;
                }
                else
                {
                    v = raw;
                }
                if (invert)
                {
                    v = -v;
                }
                if (controller.type == ControllerType.Mouse)
                {
                    string element = controller.elements.NameOf(elementIdentifierId);
                    if (element == Mouse.XAxis || element == Mouse.YAxis)
                    {
                        InputAction action = ReInput.mapping.GetAction(actionId);
                        InputBehavior behavior = action != null ? controllerMap.player.controllers.maps.GetInputBehavior(action.behaviorId) : null;
                        if (behavior != null)
                        {
                            v *= behavior.mouseXYAxisSensitivity;
                        }
                    }
                }
            }
            return axisContribution == Pole.Negative ? -v : v;
        }
    }
}
