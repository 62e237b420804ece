// Stand-in for the Rewired input library (Rewired namespace): the shape of the input configuration
// (StreamingAssets/RewiredInput.json, the editor-made Rewired Input Manager data in plain JSON) and
// of the user data file, read and written with System.Text.Json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Rewired
{
    internal class RewiredConfig
    {
        public List<CategoryDef> categories = new List<CategoryDef>();
        public List<string> layouts = new List<string>();
        public List<BehaviorDef> behaviors = new List<BehaviorDef>();
        public List<ActionDef> actions = new List<ActionDef>();
        public Dictionary<string, ElementsDef> controllers = new Dictionary<string, ElementsDef>();
        public List<MapDef> maps = new List<MapDef>();
        public List<PlayerDef> players = new List<PlayerDef>();

        internal static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            IncludeFields = true,
            PropertyNameCaseInsensitive = true,
            ReadCommentHandling = JsonCommentHandling.Skip,
            AllowTrailingCommas = true,
            WriteIndented = true
        };

        internal static RewiredConfig Load(string path)
        {
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("Rewired input configuration not found", path);
            }
            return JsonSerializer.Deserialize<RewiredConfig>(File.ReadAllText(path), Options);
        }
    }

    internal class CategoryDef
    {
        public int id;
        public string name;
        public bool userAssignable = true;
        public List<string> checkConflictsWith = new List<string>();
    }

    internal class BehaviorDef
    {
        public int id;
        public string name;
        public float mouseXYAxisSensitivity = 1f;
    }

    internal class ActionDef
    {
        public int id;
        public string name;
        public string type = "Button";
        public string category = "Default";
        public int behavior;
        public bool userAssignable = true;
    }

    // Element ids: the axes in order from 0, then the buttons.
    internal class ElementsDef
    {
        public List<string> axes = new List<string>();
        public List<string> buttons = new List<string>();

        public int Count { get { return axes.Count + buttons.Count; } }

        public int IndexOf(string name)
        {
            int i = axes.IndexOf(name);
            if (i >= 0)
            {
                return i;
            }
            i = buttons.IndexOf(name);
            return i >= 0 ? axes.Count + i : -1;
        }

        public string NameOf(int id)
        {
            return id < axes.Count ? axes[id] : buttons[id - axes.Count];
        }

        public bool IsAxis(int id)
        {
            return id < axes.Count;
        }
    }

    internal class MapDef
    {
        public string controller;
        public string controllerName;
        public string category = "Default";
        public string layout = "Default";
        public bool enabled = true;
        public List<BindingDef> bindings = new List<BindingDef>();
    }

    internal class BindingDef
    {
        public string action;
        public string element;
        public string range = "Full";
        public string pole = "Positive";
        public bool invert;
    }

    internal class PlayerDef
    {
        public int id;
        public string name;
        public List<string> controllers = new List<string>();
        public List<string> maps = new List<string>();
    }

    // The user data file written by UserDataStore.Save.
    internal class UserData
    {
        public List<UserPlayerData> players = new List<UserPlayerData>();
    }

    internal class UserPlayerData
    {
        public int id;
        public List<UserControllerData> controllers = new List<UserControllerData>();
        public List<MapDef> maps = new List<MapDef>();
        public List<BehaviorDef> behaviors = new List<BehaviorDef>();
    }

    internal class UserControllerData
    {
        public string type;
        public int id;
        public string name;
    }

    internal static class EnumText
    {
        internal static T Parse<T>(string text) where T : struct
        {
            return (T)Enum.Parse(typeof(T), text, true);
        }
    }
}
