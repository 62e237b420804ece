// Stand-in for the Rewired input library (Rewired namespace): the Rewired Input Manager component
// that a scene holds (the game instantiates it from a prefab). It starts ReInput, and each frame's
// Update raises the controller connection events, then delivers the players' input event delegates.
// With several, the first one alive does the work; when the last one is destroyed ReInput forgets
// its state (the next use reloads it).
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public class InputManager : MonoBehaviour
    {
        private static readonly List<InputManager> alive = new List<InputManager>();

        private void Awake()
        {
            alive.Add(this);
            ReInput.Init();
        }

        private void Update()
        {
            if (alive.Count == 0 || alive[0] != this)
            {
                return;
            }
            ReInput.RaiseControllerEvents();
            foreach (Player player in new List<Player>(ReInput.AllPlayers))
            {
                player.DispatchEvents(UpdateLoopType.Update);
            }
        }

        internal static void ForgetAll()
        {
            alive.Clear();
        }

        private void OnDestroy()
        {
            if (alive.Remove(this) && alive.Count == 0)
            {
                ReInput.Shutdown();
            }
        }
    }
}
