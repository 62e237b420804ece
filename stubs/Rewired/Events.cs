// Stand-in for the Rewired input library (Rewired namespace): the data handed to input event
// delegates and the sources currently driving an action.
using System.Collections.Generic;

namespace Rewired
{
    public struct InputActionEventData
    {
        public readonly int playerId;
        public readonly int actionId;
        public readonly InputActionEventType eventType;
        public readonly UpdateLoopType updateLoop;
        private readonly Player player;

        internal InputActionEventData(Player player, int actionId, InputActionEventType eventType, UpdateLoopType updateLoop)
        {
            this.player = player;
            playerId = player.id;
            this.actionId = actionId;
            this.eventType = eventType;
            this.updateLoop = updateLoop;
        }

        public float GetAxis()
        {
            return player.GetAxis(actionId);
        }

        public IList<InputActionSourceData> GetCurrentInputSources()
        {
            List<InputActionSourceData> sources = new List<InputActionSourceData>();
            player.GetActionValue(actionId, UnityEngine.Time.frameCount, sources);
            return sources;
        }
    }

    public struct InputActionSourceData
    {
        internal InputActionSourceData(ActionElementMap actionElementMap)
        {
            this.actionElementMap = actionElementMap;
        }

        public ActionElementMap actionElementMap { get; private set; }
        public ControllerMap controllerMap { get { return actionElementMap.controllerMap; } }
        public Controller controller { get { return actionElementMap.controllerMap.controller; } }
        public ControllerType controllerType { get { return controller.type; } }
    }
}
