/*
 * Assigns one controller to each of four Rewired players and keeps those assignments consistent as
 * devices connect and disconnect. Start fetches and clears the players, loads saved user data and
 * runs SetPlayersControllers. That pass removes duplicate assignments and gives each player its
 * current controller, or else a free joystick, the keyboard or the mouse. It then packs assigned
 * controllers toward the lowest player indexes and enables the matching maps. The controllers
 * array mirrors each player's controller. Connection events rerun the pass and raise
 * OnChangeController.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Rewired;

public class RewiredManager : MonoBehaviour
{
    public delegate void ChangeControllerEvent();
    /// <summary>
    /// Raised after each reassignment pass started by a connection change or by an explicit
    /// OnChangeControllerInvoke call.
    /// </summary>
    public static event ChangeControllerEvent OnChangeController;

    [HideInInspector]
    public Player[] rewiredPlayers;
    /// <summary>
    /// Index-aligned with rewiredPlayers: each slot holds the controller given to that player, or
    /// null when it has none.
    /// </summary>
    [HideInInspector]
    public Controller[] controllers;

    /// <summary>
    /// Set by the first Start to run; a second copy logs a warning and skips all setup.
    /// </summary>
    public static RewiredManager instance;

    private const string categoryDefault = "Default";
    private const string categoryUnassignable = "Unassignable";
    private const string categoryMenus = "Menus";
    private const string layout = "Default";

    /// <summary>
    /// Size of both arrays; every loop walks Rewired player ids 0 to 3.
    /// </summary>
    private const int playersCount = 4;

    private void Start()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Debug.LogWarning("There are 2 RewiredManager in the scene!");
            return;
        }


        rewiredPlayers = new Player[playersCount];
        controllers = new Controller[playersCount];
        // Each player starts with no controllers before the saved data is loaded and the
        // assignment pass runs.
        for (int i = 0; i < playersCount; i++)
        {
            rewiredPlayers[i] = ReInput.players.GetPlayer(i);
            rewiredPlayers[i].controllers.ClearAllControllers();
        }

        Load();

        SetPlayersControllers();
    }

    /// <summary>
    /// Subscribes to connection events while enabled; OnDisable removes the same handlers.
    /// </summary>
    private void OnEnable()
    {
        ReInput.ControllerConnectedEvent += OnControllerConnected;
        ReInput.ControllerDisconnectedEvent += OnControllerDisconnected;

    }
    private void OnDisable()
    {
        ReInput.ControllerConnectedEvent -= OnControllerConnected;
        ReInput.ControllerDisconnectedEvent -= OnControllerDisconnected;
    }

    /// <summary>
    /// Loads the saved user data, then resets every player's in-game input behavior while keeping
    /// its mouse sensitivity.
    /// </summary>
    public void Load()
    {
        ReInput.userDataStore.Load();

        for (int i = 0; i < playersCount; i++)
        {
            ResetInputBehavior(i);
        }
    }
    public void Save()
    {
        ReInput.userDataStore.Save();
    }

    /// <summary>
    /// Order matters: conflicts are removed first so a duplicated controller is not kept by two
    /// players. Each player then gets a controller, gaps are closed by ReorderPlayerControllers,
    /// and maps are enabled last so they match the final assignment. Example with no prior
    /// assignments, two joysticks and four players: players 0 and 1 get the joysticks, player 2 the
    /// keyboard and player 3 the mouse.
    /// </summary>
    private void SetPlayersControllers()
    {
        CheckAndRemoveConflictingControllers();

        IList<Joystick> actualJoysticks = ReInput.controllers.Joysticks;
        for (int i = 0; i < playersCount; i++)
        {
            bool foundController = false;
            Controller controller = GetControllerAssignedToPlayer(i);
            if (controller != null)
            {
                // Re-adding the controller the player already holds also refreshes this player's
                // slot in the controllers array.
                SetNewController(i, controller.type, controller.id);
                controllers[i] = controller;
                foundController = true;

                Debug.Log("Retrived " + controller.name + " from " + rewiredPlayers[i].name);
            }

            if (!foundController)
            {
                for (int j = 0; j < actualJoysticks.Count; j++)
                {
                    // The check ignores player i itself, so a joystick this player already holds
                    // does not count as taken.
                    if (!IsControllerAssignedToAPlayer(ControllerType.Joystick, actualJoysticks[j].id, i))
                    {
                        SetNewController(i, ControllerType.Joystick, actualJoysticks[j].id);
                        foundController = true;

                        Debug.Log("Added " + actualJoysticks[j].name + " to " + rewiredPlayers[i].name);
                        break;
                    }
                }
            }
            if (!foundController)
            {
                // Keyboard and mouse are addressed with id 0 and are only offered when no other
                // player already holds them.
                if (!IsControllerAssignedToAPlayer(ControllerType.Keyboard, 0, i))
                {
                    SetNewController(i, ControllerType.Keyboard, 0);
                    foundController = true;

                    Debug.Log("Added Keyboard to " + rewiredPlayers[i].name);
                }
                if (!foundController)
                {
                    if (!IsControllerAssignedToAPlayer(ControllerType.Mouse, 0, i))
                    {
                        SetNewController(i, ControllerType.Mouse, 0);
                        foundController = true;

                        Debug.Log("Added Mouse to " + rewiredPlayers[i].name);
                    }
                    if (!foundController)
                    {
                        Debug.Log("No Controller available for " + rewiredPlayers[i].name);
                    }
                }
            }
        }

        ReorderPlayerControllers();

        SetAllControllersToSystemPlayer();

        for (int i = 0; i < playersCount; i++)
        {
            GetAndEnableControllerMap(i);
        }
    }

    /// <summary>
    /// Also adds every connected joystick to Rewired's system player; the false argument leaves
    /// each joystick with its game player.
    /// </summary>
    private void SetAllControllersToSystemPlayer()
    {
        IList<Joystick> actualJoysticks = ReInput.controllers.Joysticks;
        for (int j = 0; j < actualJoysticks.Count; j++)
        {
            ReInput.players.SystemPlayer.controllers.AddController(ControllerType.Joystick, actualJoysticks[j].id, false);
        }
    }

    /// <summary>
    /// Lets the first player choose a device: 0 picks the keyboard, 1 the mouse, and any other
    /// value a joystick. For a joystick it prefers the one whose id matches the last active
    /// controller, else the first connected one. With no joysticks, player 0 is left empty. All
    /// players are cleared first so the following SetPlayersControllers pass fills the others
    /// around this choice, and the result is saved.
    /// </summary>
    public void SetPlayerControllerFirstTime(int controller)
    {
        Controller lastController = ReInput.controllers.GetLastActiveController();
        for (int i = 0; i < playersCount; i++)
        {
            rewiredPlayers[i].controllers.ClearAllControllers();
        }

        //Set All maps to disabled as SetPlayerControllers won't remove them
        rewiredPlayers[0].controllers.maps.SetAllMapsEnabled(false);

        //Keyboard
        if (controller == 0)
        {
            SetNewController(0, ControllerType.Keyboard, 0);
        }
        //Mouse
        else if (controller == 1)
        {
            SetNewController(0, ControllerType.Mouse, 0);
        }
        else
        {
            IList<Joystick> actualJoysticks = ReInput.controllers.Joysticks;
            bool found = false;
            if (actualJoysticks.Count > 0)
            {
                for (int i = 0; i < actualJoysticks.Count; i++)
                {
                    //If there the one last used set it to it
                    if (lastController.id == actualJoysticks[i].id)
                    {
                        found = true;
                        SetNewController(0, ControllerType.Joystick, actualJoysticks[i].id);
                        break;
                    }
                }
                //If not take the first on the list
                if (!found)
                {
                    SetNewController(0, ControllerType.Joystick, actualJoysticks[0].id);
                }
            }
        }

        SetPlayersControllers();

        Save();
    }

    /// <summary>
    /// Closes gaps so assigned controllers sit at the lowest player indexes. Each empty slot takes
    /// the controller of the highest-index player above it, and that player is then cleared. For
    /// example [A, null, null, B] becomes [A, B, null, null], and [null, A, B, null] becomes [B, A,
    /// null, null].
    /// </summary>
    private void ReorderPlayerControllers()
    {
        for (int i = 0; i < playersCount; i++)
        {
            if (controllers[i] == null)
            {
                for (int j = playersCount - 1; j > i; j--)
                {
                    if (controllers[j] != null)
                    {
                        SetNewController(i, controllers[j].type, controllers[j].id);
                        rewiredPlayers[j].controllers.ClearAllControllers();
                        controllers[j] = null;

                        Debug.Log("Assigned Controller from " + rewiredPlayers[j].name + " to " + rewiredPlayers[i].name);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// True when any player other than playerIndex holds the controller; the given player's own
    /// assignment is ignored.
    /// </summary>
    private bool IsControllerAssignedToAPlayer(ControllerType controllerType, int controllerID, int playerIndex)
    {
        for (int i = 0; i < playersCount; i++)
        {
            if (i != playerIndex && ReInput.controllers.IsControllerAssignedToPlayer(controllerType, controllerID, i))
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Returns every player index holding the controller, in ascending order, including the
    /// caller's own; the list is empty when no player holds it.
    /// </summary>
    private List<int> GetPlayersUsingController(ControllerType controllerType, int controllerID)
    {
        List<int> players = new List<int>();
        for (int i = 0; i < playersCount; i++)
        {
            if (ReInput.controllers.IsControllerAssignedToPlayer(controllerType, controllerID, i))
            {
                players.Add(i);
            }
        }
        return players;
    }

    /// <summary>
    /// Clears the player first so it ends up with only this controller, then stores the resulting
    /// Controller object in its slot. Passing false does not take the controller away from other
    /// players, so duplicates are cleared by the conflict-handling methods.
    /// </summary>
    public void SetNewController(int playerIndex, ControllerType controllerType, int controllerID)
    {
        rewiredPlayers[playerIndex].controllers.ClearAllControllers();
        rewiredPlayers[playerIndex].controllers.AddController(controllerType, controllerID, false);
        controllers[playerIndex] = rewiredPlayers[playerIndex].controllers.GetController(controllerType, controllerID);
    }

    /// <summary>
    /// The lowest-index holder of a shared controller keeps it and every other holder is cleared,
    /// e.g. players 0 and 2 sharing a joystick leave it with player 0. Saves only when something
    /// was removed.
    /// </summary>
    private void CheckAndRemoveConflictingControllers()
    {
        bool changed = false;
        for (int i = 0; i < playersCount; i++)
        {
            Controller controller = GetControllerAssignedToPlayer(i);
            if (controller != null)
            {
                List<int> players = GetPlayersUsingController(controller.type, controller.id);
                for (int j = 0; j < players.Count; j++)
                {
                    if (players[j] != i)
                    {
                        rewiredPlayers[players[j]].controllers.ClearAllControllers();
                        changed = true;
                        Debug.Log("Removed controller from player " + players[j] + " due to conflict with player " + i);
                    }
                }
            }
        }
        if (changed)
        {
            Save();
        }
    }

    /// <summary>
    /// Every other player holding playerIndex's controller is given oldController when one is
    /// passed and still connected, which swaps the two devices. Otherwise that player loses its
    /// controller and its slot is set to null.
    /// </summary>
    public void ResolveControllerConflict(int playerIndex, Controller oldController = null)
    {
        if (controllers[playerIndex] != null)
        {
            List<int> playersWithSameControllers = GetPlayersUsingController(controllers[playerIndex].type, controllers[playerIndex].id);
            for (int i = 0; i < playersWithSameControllers.Count; i++)
            {
                if (playersWithSameControllers[i] != playerIndex)
                {
                    if (oldController != null && oldController.isConnected)
                    {
                        SetNewController(playersWithSameControllers[i], oldController.type, oldController.id);
                        controllers[playersWithSameControllers[i]] = oldController;
                    }
                    else
                    {
                        rewiredPlayers[playersWithSameControllers[i]].controllers.ClearAllControllers();
                        controllers[playersWithSameControllers[i]] = null;
                    }

                    Debug.Log("Swaped Controller between " + rewiredPlayers[playerIndex].name + " & " + rewiredPlayers[playersWithSameControllers[i]].name);
                }
            }
        }
    }

    /// <summary>
    /// Disables all of the player's maps, then enables the default and menus category maps of its
    /// controller in the default layout. The unassignable category map is enabled too for every
    /// type except the mouse. Returns the in-game map, or null when the player has no controller.
    /// </summary>
    public ControllerMap GetAndEnableControllerMap(int playerIndex)
    {
        if (controllers[playerIndex] == null)
            return null;

        Player rewiredPlayer = rewiredPlayers[playerIndex];

        rewiredPlayer.controllers.maps.SetAllMapsEnabled(false);

        Controller controller = controllers[playerIndex];

        ControllerMap inGameMap = rewiredPlayer.controllers.maps.GetMap(controller.type, controller.id, categoryDefault, layout);
        inGameMap.enabled = true;

        ControllerMap menusMap = rewiredPlayer.controllers.maps.GetMap(controller.type, controller.id, categoryMenus, layout);
        menusMap.enabled = true;

        if (controller.type != ControllerType.Mouse)
        {
            ControllerMap unassignableMap = rewiredPlayer.controllers.maps.GetMap(controller.type, controller.id, categoryUnassignable, layout);
            unassignableMap.enabled = true;
        }

        return inGameMap;
    }
    /// <summary>
    /// Returns the first controller the player holds, or null when it holds none.
    /// </summary>
    public Controller GetControllerAssignedToPlayer(int playerIndex)
    {
        foreach (var controller in rewiredPlayers[playerIndex].controllers.Controllers)
        {
            return controller;
        }
        return null;
    }

    /// <summary>
    /// INPUT BEHAVIOR
    /// </summary>
    public void SetInGameMouseSensitivity(int playerIndex, float sensitivity)
    {
        // Sensitivity is read and written on the player's input behavior named InGameBehavior.
        rewiredPlayers[playerIndex].controllers.maps.GetInputBehavior("InGameBehavior").mouseXYAxisSensitivity = sensitivity;
    }
    public float GetInGameMouseSensitivity(int playerIndex)
    {
        return rewiredPlayers[playerIndex].controllers.maps.GetInputBehavior("InGameBehavior").mouseXYAxisSensitivity;
    }
    /// <summary>
    /// Resets the behavior to its defaults but restores the mouse sensitivity read beforehand, so a
    /// chosen sensitivity survives the reset.
    /// </summary>
    public void ResetInputBehavior(int playerIndex)
    {
        InputBehavior inputBehavior = rewiredPlayers[playerIndex].controllers.maps.GetInputBehavior("InGameBehavior");
        float sensitivity = inputBehavior.mouseXYAxisSensitivity;
        inputBehavior.Reset();
        inputBehavior.mouseXYAxisSensitivity = sensitivity;
    }

    private void OnControllerConnected(ControllerStatusChangedEventArgs args)
    {
        OnChangeControllerInvoke();
    }
    /// <summary>
    /// Notifies UIInput, then clears each player whose stored controller is no longer connected.
    /// The rerun assignment pass can then hand that player another free device.
    /// </summary>
    private void OnControllerDisconnected(ControllerStatusChangedEventArgs args)
    {
        UIInput.instance.ControllerDisconnected();

        for (int i = 0; i < playersCount; i++)
        {
            if(controllers[i] != null)
            {
                if (!controllers[i].isConnected)
                {
                    rewiredPlayers[i].controllers.ClearAllControllers();
                    Debug.Log(controllers[i].name + " disconnected");
                    controllers[i] = null;
                }
            }
        }

        OnChangeControllerInvoke();
    }


    /// <summary>
    /// Reruns the full assignment pass before raising OnChangeController, so listeners see the
    /// updated assignments. Nothing is raised when there are no subscribers.
    /// </summary>
    public void OnChangeControllerInvoke()
    {
        SetPlayersControllers();
        if (OnChangeController != null)
            OnChangeController();
    }

    /// <summary>
    /// Logs the player's controllers as name and id pairs, then the category id and controller name
    /// of each enabled map.
    /// </summary>
    public void DisplayDebugInfos(int playerIndex)
    {
        Player player = rewiredPlayers[playerIndex];
        Debug.Log("INFOS OF " + player.name);

        string str = "Controllers =";
        string space = " ";
        string slash = " / ";
        foreach (Controller controller in player.controllers.Controllers)
        {
            str += space;
            str += controller.name;
            str += space;
            str += controller.id.ToString();
            str += slash;
        }
        Debug.Log(str);

        string str2 = "Maps = ";
        foreach (ControllerMap map in player.controllers.maps.GetAllMaps())
        {
            if (map.enabled)
            {
                str2 += map.categoryId.ToString();
                str2 += space;
                str2 += map.controller.name;
                str2 += slash;
            }
        }
        Debug.Log(str2);
    }
}
