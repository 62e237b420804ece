// Stand-in for the Rewired input library (Rewired.Integration.UnityUI): the UI input module of the
// Rewired event-system prefab. Each frame it turns the System player's UI actions into the event
// system's moves, submits and cancels on the selected object.
using UnityEngine;
using UnityEngine.EventSystems;

namespace Rewired.Integration.UnityUI
{
    public class RewiredStandaloneInputModule : BaseInputModule
    {
        public string horizontalAxis = "UIHorizontal", verticalAxis = "UIVertical", submitButton = "UISubmit", cancelButton = "UICancel";
        private Vector2 lastMove;

        /// <summary>
        /// This stub sends no mouse or touch pointer events, unlike Rewired's module.
        /// </summary>
        public override void Process()
        {
            Player player = ReInput.players.SystemPlayer;
            GameObject selected = eventSystem.currentSelectedGameObject;
            Vector2 move = new Vector2(player.GetAxis(ReInput.mapping.GetActionId(horizontalAxis)), player.GetAxis(ReInput.mapping.GetActionId(verticalAxis)));
            // A move fires only on the frame an axis first passes 0.5; held axes never repeat,
            // unlike Rewired.
            Vector2 pushed = new Vector2(Mathf.Abs(move.x) > 0.5f && Mathf.Abs(lastMove.x) <= 0.5f ? move.x : 0f, Mathf.Abs(move.y) > 0.5f && Mathf.Abs(lastMove.y) <= 0.5f ? move.y : 0f);
            lastMove = move;
            if (selected == null)
            {
                return;
            }
            if (pushed != Vector2.zero)
            {
                var data = new AxisEventData(eventSystem) { moveVector = pushed };
                data.moveDir = Mathf.Abs(pushed.y) >= Mathf.Abs(pushed.x) ? (pushed.y > 0f ? MoveDirection.Up : MoveDirection.Down) : (pushed.x > 0f ? MoveDirection.Right : MoveDirection.Left);
                ExecuteEvents.Execute(selected, data, ExecuteEvents.moveHandler);
            }
            if (player.GetButtonDown(ReInput.mapping.GetActionId(submitButton)))
            {
                ExecuteEvents.Execute(selected, new BaseEventData(eventSystem), ExecuteEvents.submitHandler);
            }
            else if (player.GetButtonDown(ReInput.mapping.GetActionId(cancelButton)))
            {
                ExecuteEvents.Execute(selected, new BaseEventData(eventSystem), ExecuteEvents.cancelHandler);
            }
        }
    }
}
