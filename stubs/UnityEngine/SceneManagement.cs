// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes without scene files. A loaded scene is
// empty; the host fills it on sceneLoaded (objects made then join that scene). Loads finish at the next frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene : IEquatable<Scene>
    {
        internal const int DontDestroyOnLoadHandle = -1;
        internal readonly int handle;
        internal Scene(int handle) { this.handle = handle; }
        SceneManager.SceneRecord Record => SceneManager.Find(handle);
        public string name => handle == DontDestroyOnLoadHandle ? "DontDestroyOnLoad" : SceneManager.NameOf(handle);
        public int buildIndex => Record?.buildIndex ?? -1;
        public bool isLoaded => Record != null && Record.loaded;
        public bool IsValid() => Record != null || handle == DontDestroyOnLoadHandle;
        public int rootCount => GetRootGameObjects().Length;
        public GameObject[] GetRootGameObjects() => Engine.RootsOfScene(handle).ToArray();
        public bool Equals(Scene o) => handle == o.handle;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => handle;
        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
    }

    public static class SceneManager
    {
        internal class SceneRecord { public int handle; public string name; public int buildIndex; public bool loaded; }

        static readonly List<SceneRecord> scenes = new List<SceneRecord>();
        static readonly List<(string name, LoadSceneMode mode, AsyncOperation op, int frame)> pendingLoads = new List<(string, LoadSceneMode, AsyncOperation, int)>();
        static readonly List<(SceneRecord scene, AsyncOperation op)> pendingUnloads = new List<(SceneRecord, AsyncOperation)>();
        static readonly Dictionary<string, int> buildIndices = new Dictionary<string, int>();
        static int nextHandle = 1, activeHandle, fillingHandle;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;
        public static int sceneCount => scenes.Count;

        internal static SceneRecord Find(int handle) => scenes.FirstOrDefault(s => s.handle == handle);
        // A scene keeps its name once unloaded (sceneUnloaded handlers read it); handles are never reused.
        static readonly Dictionary<int, string> names = new Dictionary<int, string>();
        internal static string NameOf(int handle) => names.TryGetValue(handle, out string name) ? name : null;

        internal static void ResetScenes(string firstScene)
        {
            scenes.Clear(); pendingLoads.Clear(); pendingUnloads.Clear();
            sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null;
            fillingHandle = 0;
            activeHandle = Add(firstScene).handle;
        }

        static SceneRecord Add(string name)
        {
            // A build index is handed out in order of first use of a name, and any name loads,
            // whereas Unity takes both from the build settings.
            if (!buildIndices.TryGetValue(name, out int index)) buildIndices[name] = index = buildIndices.Count;
            var record = new SceneRecord { handle = nextHandle++, name = name, buildIndex = index, loaded = true };
            scenes.Add(record);
            names[record.handle] = name;
            return record;
        }

        internal static int HandleForNewObject => fillingHandle != 0 ? fillingHandle : GetActiveScene().handle;

        public static Scene GetActiveScene()
        {
            // If the active scene is gone, an empty scene named Main is made and made active.
            if (Find(activeHandle) == null) activeHandle = Add("Main").handle;
            return new Scene(activeHandle);
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            Scene old = new Scene(activeHandle);
            activeHandle = scene.handle;
            activeSceneChanged?.Invoke(old, scene);
            return true;
        }

        public static Scene GetSceneAt(int index) => new Scene(scenes[index].handle);
        public static Scene GetSceneByName(string name) => new Scene(scenes.FirstOrDefault(s => s.name == name)?.handle ?? 0);

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => pendingLoads.Add((sceneName, mode, null, Time.frameCount));

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var op = new AsyncOperation();
            pendingLoads.Add((sceneName, mode, op, Time.frameCount));
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            SceneRecord record = Find(scene.handle);
            // Unloading the only loaded scene is accepted here, which Unity refuses; a scene
            // already waiting to unload gives null.
            if (record == null || pendingUnloads.Any(p => p.scene == record)) return null;
            var op = new AsyncOperation();
            pendingUnloads.Add((record, op));
            return op;
        }

        // Called by the loop at the start of each frame: loads take a few frames (progress stops at 0.9
        // while allowSceneActivation is false), then the scene is made and filled by the host.
        internal static void ProcessPending()
        {
            foreach (var unload in pendingUnloads.ToList())
            {
                pendingUnloads.Remove(unload);
                foreach (GameObject go in Engine.RootsOfScene(unload.scene.handle).ToList()) Engine.DestroyNow(go);
                scenes.Remove(unload.scene);
                unload.scene.loaded = false;
                // If the last scene is unloaded, activeHandle keeps the dead handle until
                // GetActiveScene makes a Main scene.
                if (activeHandle == unload.scene.handle && scenes.Count > 0) activeHandle = scenes[0].handle;
                sceneUnloaded?.Invoke(new Scene(unload.scene.handle));
                unload.op.Complete();
            }
            foreach (var load in pendingLoads.ToList())
            {
                if (load.frame >= Time.frameCount) continue;
                if (load.op != null)
                {
                    if (load.op.progress < 0.9f) { load.op.progress = Mathf.Min(0.9f, load.op.progress + 0.3f); continue; }
                    if (!load.op.allowSceneActivation) continue;
                }
                pendingLoads.Remove(load);
                Load(load.name, load.mode);
                load.op?.Complete();
            }
        }

        static void Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneRecord s in scenes.ToList())
                {
                    foreach (GameObject go in Engine.RootsOfScene(s.handle).ToList()) Engine.DestroyNow(go);
                    s.loaded = false;
                    scenes.Remove(s);
                    sceneUnloaded?.Invoke(new Scene(s.handle));
                }
            }
            SceneRecord record = Add(name);
            if (mode == LoadSceneMode.Single) activeHandle = record.handle;
            fillingHandle = record.handle;
            try { sceneLoaded?.Invoke(new Scene(record.handle), mode); }
            finally { fillingHandle = 0; }
        }
    }
}
