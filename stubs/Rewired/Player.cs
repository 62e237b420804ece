// Stand-in for the Rewired input library (Rewired namespace): Player, its controllers and maps,
// action values computed from the assigned controllers' element values through the enabled maps,
// and the input event delegates (dispatched each frame by Rewired.InputManager).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    /// <summary>
    /// Answers one player's action queries from the element values of its assigned controllers,
    /// read through the maps attached to those controllers. ControllerHelper holds the assigned
    /// controllers and MapHelper their maps. When a device leaves, its maps move to a store keyed
    /// by device; when the same device returns, they come back, and a new device gets default maps
    /// built from the configuration. Input event delegates are stored per update loop and checked
    /// only when DispatchEvents is called for that loop. Unlike Rewired, each button and axis state
    /// here is computed from the frame-stamped element values, not kept as per-action state.
    /// </summary>
    public class Player
    {
        private class Registration
        {
            public Action<InputActionEventData> callback;
            public UpdateLoopType updateLoop;
            public InputActionEventType eventType;
            public int actionId;
        }

        private readonly List<Registration> registrations = new List<Registration>();

        internal Player(PlayerDef def)
        {
            id = def.id;
            name = def.name;
            mapCategories = def.maps.ToList();
            controllers = new ControllerHelper(this);
        }

        public int id { get; private set; }
        public string name { get; private set; }
        public ControllerHelper controllers { get; private set; }
        internal List<string> mapCategories { get; private set; }

        public bool GetButton(int actionId)
        {
            return Controller.Pressed(GetActionValue(actionId, Time.frameCount, null));
        }

        public bool GetButtonDown(int actionId)
        {
            int frame = Time.frameCount;
            return Controller.Pressed(GetActionValue(actionId, frame, null)) && !Controller.Pressed(GetActionValue(actionId, frame - 1, null));
        }

        public float GetAxis(int actionId)
        {
            return GetActionValue(actionId, Time.frameCount, null);
        }

        public Vector2 GetAxis2D(int xAxisActionId, int yAxisActionId)
        {
            return new Vector2(GetAxis(xAxisActionId), GetAxis(yAxisActionId));
        }

        public void AddInputEventDelegate(Action<InputActionEventData> callback, UpdateLoopType updateLoop, InputActionEventType eventType, string actionName)
        {
            int actionId = ReInput.mapping.GetActionId(actionName);
            if (actionId < 0)
            {
                Debug.LogError("Rewired: no action named " + actionName);
                return;
            }
            registrations.Add(new Registration { callback = callback, updateLoop = updateLoop, eventType = eventType, actionId = actionId });
        }

        public void RemoveInputEventDelegate(Action<InputActionEventData> callback)
        {
            registrations.RemoveAll(r => r.callback == callback);
        }

        internal void DispatchEvents(UpdateLoopType updateLoop)
        {
            foreach (Registration r in registrations.ToList())
            {
                if (r.updateLoop != updateLoop || !registrations.Contains(r))
                {
                    continue;
                }
                bool fire;
                if (r.eventType == InputActionEventType.ButtonJustPressed)
                {
                    fire = GetButtonDown(r.actionId);
                }
                else if (r.eventType == InputActionEventType.AxisActive)
                {
                    fire = GetAxis(r.actionId) != 0f;
                }
                else
                {
                    // Any event type other than ButtonJustPressed and AxisActive fires while the
                    // action's value is exactly 0. Rewired gives each event type its own
                    // condition, so a type such as ButtonPressed fires on different frames here
                    // than in Rewired.
                    fire = GetAxis(r.actionId) == 0f;
                }
                if (fire)
                {
                    r.callback(new InputActionEventData(this, r.actionId, r.eventType, updateLoop));
                }
            }
        }

        // The strongest positive source minus the strongest negative one, over the bindings of the
        // enabled maps of the controllers the player has.
        internal float GetActionValue(int actionId, int frame, List<InputActionSourceData> sources)
        {
            float positive = 0f;
            float negative = 0f;
            foreach (ControllerMap map in controllers.maps.active)
            {
                if (!map.enabled || map.controller == null)
                {
                    continue;
                }
                foreach (ActionElementMap aem in map.elementMaps)
                {
                    if (aem.actionId != actionId)
                    {
                        continue;
                    }
                    float v = aem.ValueAt(frame);
                    if (v == 0f)
                    {
                        continue;
                    }
                    if (v > 0f)
                    {
                        positive = Math.Max(positive, v);
                    }
                    else
                    {
                        negative = Math.Max(negative, -v);
                    }
                    if (sources != null)
                    {
                        sources.Add(new InputActionSourceData(aem));
                    }
                }
            }
            return positive - negative;
        }

        public class ControllerHelper
        {
            private readonly Player player;
            internal readonly List<Controller> assigned = new List<Controller>();

            internal ControllerHelper(Player player)
            {
                this.player = player;
                maps = new MapHelper(player);
            }

            public MapHelper maps { get; private set; }

            public IEnumerable<Controller> Controllers
            {
                get { return assigned.ToList(); }
            }

            public bool hasMouse
            {
                get { return assigned.Any(c => c.type == ControllerType.Mouse); }
            }

            public void AddController(ControllerType controllerType, int controllerId, bool removeFromOtherPlayers)
            {
                Controller controller = ReInput.FindController(controllerType, controllerId);
                if (controller == null || !controller.isConnected || assigned.Contains(controller))
                {
                    return;
                }
                if (removeFromOtherPlayers)
                {
                    foreach (Player other in ReInput.AllPlayers)
                    {
                        if (other != player)
                        {
                            other.controllers.Remove(controller);
                        }
                    }
                }
                assigned.Add(controller);
                maps.Attach(controller);
            }

            public void ClearAllControllers()
            {
                foreach (Controller controller in assigned.ToList())
                {
                    Remove(controller);
                }
            }

            public Controller GetController(ControllerType controllerType, int controllerId)
            {
                return assigned.FirstOrDefault(c => c.type == controllerType && c.id == controllerId);
            }

            internal void Remove(Controller controller)
            {
                if (assigned.Remove(controller))
                {
                    maps.Detach(controller);
                }
            }

            public class MapHelper
            {
                private readonly Player player;
                private readonly List<InputBehavior> behaviors;
                // Maps of the controllers the player has.
                internal readonly List<ControllerMap> active = new List<ControllerMap>();
                // Maps kept for controllers the player lost, by device; given back when it gets one.
                internal readonly Dictionary<string, List<ControllerMap>> kept = new Dictionary<string, List<ControllerMap>>();

                internal MapHelper(Player player)
                {
                    this.player = player;
                    behaviors = ReInput.Config.behaviors.Select(b => new InputBehavior(b)).ToList();
                }

                public void SetAllMapsEnabled(bool state)
                {
                    foreach (ControllerMap map in active)
                    {
                        map.enabled = state;
                    }
                }

                public ControllerMap GetMap(ControllerType controllerType, int controllerId, string categoryName, string layoutName)
                {
                    int categoryId = ReInput.CategoryId(categoryName);
                    int layoutId = ReInput.Config.layouts.IndexOf(layoutName);
                    return active.FirstOrDefault(m => m.controller.type == controllerType && m.controller.id == controllerId && m.categoryId == categoryId && m.layoutId == layoutId);
                }

                public IEnumerable<ControllerMap> GetAllMaps()
                {
                    return active.ToList();
                }

                public InputBehavior GetInputBehavior(int behaviorId)
                {
                    return behaviors.FirstOrDefault(b => b.id == behaviorId);
                }

                public InputBehavior GetInputBehavior(string name)
                {
                    return behaviors.FirstOrDefault(b => b.name == name);
                }

                public void LoadDefaultMaps(ControllerType controllerType)
                {
                    foreach (string key in kept.Keys.Where(k => k.StartsWith(controllerType + ":")).ToList())
                    {
                        kept.Remove(key);
                    }
                    foreach (Controller controller in player.controllers.assigned.Where(c => c.type == controllerType))
                    {
                        active.RemoveAll(m => m.controller == controller);
                        AddDefaults(controller);
                    }
                }

                public ActionElementMap GetFirstElementMapWithAction(string actionName, bool skipDisabledMaps)
                {
                    int actionId = ReInput.mapping.GetActionId(actionName);
                    foreach (ControllerMap map in active)
                    {
                        if (skipDisabledMaps && !map.enabled)
                        {
                            continue;
                        }
                        ActionElementMap found = map.elementMaps.FirstOrDefault(m => m.actionId == actionId);
                        if (found != null)
                        {
                            return found;
                        }
                    }
                    return null;
                }

                internal void Attach(Controller controller)
                {
                    List<ControllerMap> maps;
                    if (kept.TryGetValue(controller.MapKey, out maps))
                    {
                        kept.Remove(controller.MapKey);
                        foreach (ControllerMap map in maps)
                        {
                            map.controller = controller;
                            active.Add(map);
                        }
                    }
                    else
                    {
                        AddDefaults(controller);
                    }
                }

                internal void Detach(Controller controller)
                {
                    List<ControllerMap> maps = active.Where(m => m.controller == controller).ToList();
                    foreach (ControllerMap map in maps)
                    {
                        active.Remove(map);
                        map.controller = null;
                    }
                    kept[controller.MapKey] = maps;
                }

                // Puts the saved maps of a device in place of the player's current ones.
                internal void Replace(string key, List<ControllerMap> maps)
                {
                    Controller controller = player.controllers.assigned.FirstOrDefault(c => c.MapKey == key);
                    if (controller == null)
                    {
                        kept[key] = maps;
                        return;
                    }
                    active.RemoveAll(m => m.controller == controller);
                    foreach (ControllerMap map in maps)
                    {
                        map.controller = controller;
                        active.Add(map);
                    }
                }

                internal IEnumerable<KeyValuePair<string, ControllerMap>> AllStoredMaps()
                {
                    foreach (ControllerMap map in active)
                    {
                        yield return new KeyValuePair<string, ControllerMap>(map.controller.MapKey, map);
                    }
                    foreach (KeyValuePair<string, List<ControllerMap>> pair in kept)
                    {
                        if (!active.Any(m => m.controller.MapKey == pair.Key))
                        {
                            foreach (ControllerMap map in pair.Value)
                            {
                                yield return new KeyValuePair<string, ControllerMap>(pair.Key, map);
                            }
                        }
                    }
                }

                private void AddDefaults(Controller controller)
                {
                    foreach (MapDef def in ReInput.Config.maps)
                    {
                        if (EnumText.Parse<ControllerType>(def.controller) == controller.type && player.mapCategories.Contains(def.category))
                        {
                            ControllerMap map = ReInput.BuildMap(player, controller.type, def);
                            map.controller = controller;
                            active.Add(map);
                        }
                    }
                }
            }
        }
    }
}
