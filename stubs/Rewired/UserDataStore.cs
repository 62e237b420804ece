// Stand-in for the Rewired input library (Rewired.Data namespace): the user data store. Save writes
// every player's controllers, maps and input behaviour settings to a JSON file in
// Application.persistentDataPath; Load puts them back (joysticks matched by name).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace Rewired.Data
{
    /// <summary>
    /// In Rewired, UserDataStore is an abstract MonoBehaviour and the supplied
    /// UserDataStore_PlayerPrefs keeps its data in PlayerPrefs; this stub is a plain class that
    /// writes everything to one JSON file.
    /// </summary>
    public class UserDataStore
    {
        public const string FileName = "RewiredUserData.json";

        internal UserDataStore()
        {
        }

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, FileName); }
        }

        public void Save()
        {
            UserData data = new UserData();
            foreach (Player player in ReInput.AllPlayers)
            {
                UserPlayerData p = new UserPlayerData { id = player.id };
                foreach (Controller c in player.controllers.Controllers)
                {
                    p.controllers.Add(new UserControllerData { type = c.type.ToString(), id = c.id, name = c.name });
                }
                foreach (KeyValuePair<string, ControllerMap> pair in player.controllers.maps.AllStoredMaps())
                {
                    p.maps.Add(ReInput.ToMapDef(pair.Key, pair.Value));
                }
                foreach (BehaviorDef b in ReInput.Config.behaviors)
                {
                    InputBehavior behavior = player.controllers.maps.GetInputBehavior(b.id);
                    p.behaviors.Add(new BehaviorDef { id = b.id, name = b.name, mouseXYAxisSensitivity = behavior.mouseXYAxisSensitivity });
                }
                data.players.Add(p);
            }
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonSerializer.Serialize(data, RewiredConfig.Options));
        }

        public void Load()
        {
            if (!File.Exists(FilePath))
            {
                return;
            }
            UserData data = JsonSerializer.Deserialize<UserData>(File.ReadAllText(FilePath), RewiredConfig.Options);
            List<Joystick> taken = new List<Joystick>();
            foreach (UserPlayerData p in data.players)
            {
                Player player = ReInput.players.GetPlayer(p.id);
                if (player == null)
                {
                    continue;
                }
                player.controllers.ClearAllControllers();
                foreach (IGrouping<string, MapDef> group in p.maps.GroupBy(m => m.controller + ":" + m.controllerName))
                {
                    try
                    {
                        ControllerType type = EnumText.Parse<ControllerType>(group.First().controller);
                        player.controllers.maps.Replace(group.Key, group.Select(m => ReInput.BuildMap(player, type, m)).ToList());
                    }
                    catch (System.Exception e)
                    {
                        // Saved maps that no longer fit the configuration are dropped: the defaults stay.
                        Debug.LogWarning("Rewired: saved maps for " + group.Key + " ignored: " + e.Message);
                    }
                }
                foreach (UserControllerData c in p.controllers)
                {
                    ControllerType type = EnumText.Parse<ControllerType>(c.type);
                    if (type != ControllerType.Joystick)
                    {
                        player.controllers.AddController(type, c.id, false);
                        continue;
                    }
                    // The same joystick if it is still there, else another of its name not yet given.
                    IList<Joystick> joysticks = ReInput.controllers.Joysticks;
                    Joystick joystick = joysticks.FirstOrDefault(j => j.id == c.id && j.name == c.name && !taken.Contains(j))
                        ?? joysticks.FirstOrDefault(j => j.name == c.name && !taken.Contains(j));
                    if (joystick != null)
                    {
                        if (player.id != ReInput.SystemPlayerId)
                        {
                            taken.Add(joystick);
                        }
                        player.controllers.AddController(ControllerType.Joystick, joystick.id, false);
                    }
                }
                foreach (BehaviorDef b in p.behaviors)
                {
                    InputBehavior behavior = player.controllers.maps.GetInputBehavior(b.id);
                    if (behavior != null)
                    {
                        behavior.mouseXYAxisSensitivity = b.mouseXYAxisSensitivity;
                    }
                }
            }
        }
    }
}
