// Stand-in for the Rewired input library (Rewired namespace): the devices (Controller, Keyboard,
// Mouse, Joystick) with the element values the host sets through ReInput.SetElementValue, and the
// connection event arguments.
using System;

namespace Rewired
{
    public class Controller
    {
        internal const float ButtonThreshold = 0.5f;

        internal readonly ElementsDef elements;
        internal readonly ElementState[] states;

        internal Controller(ControllerType type, int id, string name, ElementsDef elements)
        {
            this.type = type;
            this.id = id;
            this.name = name;
            this.elements = elements;
            states = new ElementState[elements.Count];
            isConnected = true;
        }

        public ControllerType type { get; private set; }
        public int id { get; private set; }
        public string name { get; private set; }
        public bool isConnected { get; internal set; }

        // Maps of the same device (keyboard, mouse, or joysticks of one name) share this key.
        internal string MapKey { get { return type + ":" + name; } }

        public bool GetAnyButton()
        {
            int frame = UnityEngine.Time.frameCount;
            for (int i = elements.axes.Count; i < states.Length; i++)
            {
                if (Pressed(states[i].At(frame)))
                {
                    return true;
                }
            }
            return false;
        }

        public bool GetAnyButtonDown()
        {
            int frame = UnityEngine.Time.frameCount;
            for (int i = elements.axes.Count; i < states.Length; i++)
            {
                if (Pressed(states[i].At(frame)) && !Pressed(states[i].At(frame - 1)))
                {
                    return true;
                }
            }
            return false;
        }

        internal float ValueAt(int element, int frame)
        {
            return states[element].At(frame);
        }

        internal static bool Pressed(float value)
        {
            return Math.Abs(value) >= ButtonThreshold;
        }
    }

    public class Keyboard : Controller
    {
        internal Keyboard(ElementsDef elements) : base(ControllerType.Keyboard, 0, "Keyboard", elements)
        {
        }
    }

    public class Mouse : Controller
    {
        internal const string XAxis = "Mouse Horizontal";
        internal const string YAxis = "Mouse Vertical";

        internal Mouse(ElementsDef elements) : base(ControllerType.Mouse, 0, "Mouse", elements)
        {
        }
    }

    public class Joystick : Controller
    {
        internal Joystick(int id, string name, ElementsDef elements) : base(ControllerType.Joystick, id, name, elements)
        {
        }
    }

    // One element's value as the game sees it: a value set during frame F (or between frames F and
    // F+1) is read from frame F+1 on, so "just pressed" means seen this frame and not the last.
    internal struct ElementState
    {
        private float value;
        private float before;
        private int visibleFrom;

        internal float Raw { get { return value; } }

        internal void Set(float newValue, int frame)
        {
            if (visibleFrom <= frame)
            {
                before = value;
            }
            visibleFrom = frame + 1;
            value = newValue;
        }

        internal float At(int frame)
        {
            return frame >= visibleFrom ? value : before;
        }
    }

    public class ControllerStatusChangedEventArgs : EventArgs
    {
        internal ControllerStatusChangedEventArgs(Controller controller)
        {
            this.controller = controller;
        }

        public Controller controller { get; private set; }
        public string name { get { return controller.name; } }
        public int controllerId { get { return controller.id; } }
        public ControllerType controllerType { get { return controller.type; } }
    }
}
