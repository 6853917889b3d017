// Stand-in for the Unity engine's player loop and its services: the frame loop (Engine, a
// stand-in-only class that the host and the tests drive), scene loading, Time, Application,
// QualitySettings, RenderSettings, Debug, PlayerPrefs (saved to a file in the working folder) and
// Resources (prefabs that the host registers, else blank placeholder assets).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Stand-in only: runs frames and loads scenes as the engine does.</summary>
    public static class Engine
    {
        internal class PendingInvoke { public MonoBehaviour owner; public string method; public float at; }

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<PendingInvoke> invokes = new List<PendingInvoke>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        private static List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
        private static Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        internal static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        private static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        private static int deferAwake;
        private static int pendingLevel = -1;
        private static float fixedTimeLeft;

        /// <summary>Exceptions that scripts threw and the engine logged.</summary>
        public static int exceptions;
        /// <summary>Called with the scene number after each scene load.</summary>
        public static event Action<int> levelLoaded;

        public static void RegisterScene(int level, Action builder) { scenes[level] = builder; }
        public static void RegisterPrefab(string path, GameObject prefab) { prefabs[path] = prefab; }
        public static IEnumerable<GameObject> allObjects { get { return objects; } }

        /// <summary>Clears every object, timer, input and saved preference, as a fresh start.</summary>
        public static void Reset()
        {
            foreach (GameObject g in objects.ToArray()) if (!g.destroyed && g.transform.parent == null) DestroyNow(g);
            objects.Clear(); invokes.Clear(); coroutines.Clear(); destroys.Clear(); scenes.Clear(); prefabs.Clear();
            pendingLevel = -1; fixedTimeLeft = 0; exceptions = 0; levelLoaded = null;
            Time.Reset(); Input.Reset(); Physics.Reset(); GUI.Reset(); PlayerPrefs.DeleteAll();
            Application.targetFrameRate = -1;
            Application.loadedLevel = 0;
        }

        internal static void Register(GameObject g)
        {
            objects.Add(g);
        }

        /// <summary>Loads a scene now: used for the first scene.</summary>
        public static void LoadLevel(int level)
        {
            foreach (GameObject g in objects.ToArray()) if (!g.destroyed && g.transform.parent == null && !g.dontDestroy) DestroyNow(g);
            Application.loadedLevel = level;
            int first = objects.Count;
            Action builder;
            if (scenes.TryGetValue(level, out builder))
            {
                deferAwake++;
                try { builder(); } finally { deferAwake--; }
            }
            foreach (GameObject g in objects.Skip(first).ToArray()) if (g.activeInHierarchy) AwakeObject(g);
            if (levelLoaded != null) levelLoaded(level);
        }

        internal static void RequestLevel(int level) { pendingLevel = level; }

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            // Each frame lasts exactly 1/targetFrameRate seconds, or 1/60 when no rate is set, so
            // time here is simulated, whereas Unity measures real elapsed time.
            float rate = Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;
            Time.frameCount++;
            Time.unscaledDeltaTime = 1f / rate;
            Time.unscaledTime += Time.unscaledDeltaTime;
            Time.deltaTime = Time.timeScale / rate;
            Time.time += Time.deltaTime;

            fixedTimeLeft += Time.deltaTime;
            float frameDelta = Time.deltaTime;
            while (fixedTimeLeft >= Time.fixedDeltaTime - 1e-6f)
            {
                fixedTimeLeft -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
            }
            Time.deltaTime = frameDelta;

            foreach (MonoBehaviour b in Running())
                if (!b.started && IsRunning(b)) { b.started = true; Call(b, "Start", null, false); }
            Broadcast("Update");

            foreach (PendingInvoke i in invokes.ToArray())
                if (Time.time >= i.at) { invokes.Remove(i); if (i.owner) Call(i.owner, i.method, null, false); }
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.owner || !c.owner.gameObject.activeInHierarchy) { coroutines.Remove(c); continue; }
                if (Time.time >= c.resumeAt && !Resume(c)) coroutines.Remove(c);
            }

            Broadcast("LateUpdate");
            bool released = Input.GetMouseButtonUp(0) || Input.touches.Any(t => t.phase == TouchPhase.Ended);
            foreach (EventType type in new[] { EventType.Layout, EventType.MouseUp, EventType.Repaint })
            {
                if (type == EventType.MouseUp && !released) continue;
                Event.current.type = type;
                GUI.BeginPass();
                Broadcast("OnGUI");
            }
            GUI.EndPass();

            foreach (var d in destroys.ToArray())
                if (Time.time >= d.Value) { destroys.Remove(d); if (d.Key) DestroyNow(d.Key); }
            if (pendingLevel >= 0)
            {
                int level = pendingLevel;
                pendingLevel = -1;
                LoadLevel(level);
            }
        }

        /// <summary>Runs frames until the given seconds of unscaled time have passed.</summary>
        public static void Run(float seconds)
        {
            float end = Time.unscaledTime + seconds - 1e-4f;
            while (Time.unscaledTime < end) Step();
        }

        private static bool IsRunning(MonoBehaviour b) { return !b.destroyed && b.awoken && b.enabled && b.gameObject.activeInHierarchy; }

        private static List<MonoBehaviour> Running()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject g in objects.ToArray())
                if (g.activeInHierarchy)
                    foreach (Component c in g.components.ToArray())
                        if (c is MonoBehaviour && IsRunning((MonoBehaviour)c)) list.Add((MonoBehaviour)c);
            return list;
        }

        private static void Broadcast(string message)
        {
            foreach (MonoBehaviour b in Running()) if (b.started && IsRunning(b)) Call(b, message, null, false);
        }

        internal static bool Resume(Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext()) return false;
            }
            catch (Exception e) { Debug.LogException(e); return false; }
            // Only WaitForSeconds delays a coroutine in this stub. Any other yielded value,
            // including WaitForEndOfFrame or a Coroutine from StartCoroutine, resumes it on the
            // next frame, whereas Unity waits for a yielded coroutine to finish.
            WaitForSeconds wait = c.routine.Current as WaitForSeconds;
            c.resumeAt = wait != null ? Time.time + wait.seconds : Time.time + 1e-6f;
            return true;
        }

        /// <summary>Calls a message by name, public or private, as the engine does.</summary>
        internal static void Call(Component target, string method, object arg, bool hasArg)
        {
            Type type = target.GetType();
            string key = type.FullName + "." + method + (hasArg ? "/1" : "/0");
            MethodInfo m;
            if (!methods.TryGetValue(key, out m))
            {
                for (Type t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == (hasArg ? 1 : 0))
                        ?? t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == method && x.GetParameters().Length <= 1);
                methods[key] = m;
            }
            if (m == null) return;
            try
            {
                object[] args = m.GetParameters().Length == 0 ? null : new[] { arg };
                object result = m.Invoke(target, args);
                if (result is IEnumerator) ((MonoBehaviour)target).StartCoroutine((IEnumerator)result);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (ArgumentException e) { Debug.LogException(e); }
        }

        internal static void AwakeAdded(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null && deferAwake == 0 && c.gameObject.activeInHierarchy) Awake(b);
        }

        private static void Awake(MonoBehaviour b)
        {
            if (b.awoken || b.destroyed) return;
            b.awoken = true;
            Call(b, "Awake", null, false);
        }

        private static void AwakeObject(GameObject g)
        {
            foreach (Component c in g.components.ToArray()) if (c is MonoBehaviour) Awake((MonoBehaviour)c);
        }

        internal static void AwakeTree(GameObject g)
        {
            if (deferAwake > 0) return;
            AwakeObject(g);
            foreach (Transform t in g.transform.Children.ToArray()) if (t.gameObject.activeInHierarchy) AwakeTree(t.gameObject);
        }

        internal static void ScheduleDestroy(Object obj, float at) { destroys.Add(new KeyValuePair<Object, float>(obj, at)); }

        /// <summary>
        /// No OnDisable or OnDestroy message is sent to anything destroyed here, and that includes
        /// objects destroyed by scene loads, whereas Unity calls OnDestroy on destroyed behaviours.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            GameObject g = obj as GameObject;
            if (ReferenceEquals(g, null))
            {
                Component c = (Component)obj;
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                return;
            }
            foreach (Transform t in g.transform.Children.ToArray()) DestroyNow(t.gameObject);
            if (g.transform.parent) g.transform.parent.Children.Remove(g.transform);
            foreach (Component c in g.components) c.destroyed = true;
            g.destroyed = true;
            objects.Remove(g);
        }

        /// <summary>Copies an object with its children and its components' fields; references
        /// inside the copied tree point at the copies. The copy is active.</summary>
        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            deferAwake++;
            GameObject copy;
            try
            {
                copy = CopyTree(source, null, map);
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component && !(pair.Key is Transform)) CopyFields((Component)pair.Key, (Component)pair.Value, map);
            }
            finally { deferAwake--; }
            if (position.HasValue) copy.transform.position = position.Value;
            if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            // The copy is always made active in this stub, whereas in Unity a clone of an inactive
            // object stays inactive.
            copy.SetActive(true);
            if (deferAwake == 0) AwakeTree(copy);
            return (Object)map[original];
        }

        private static GameObject CopyTree(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            GameObject copy = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            copy.SetActive(source.activeSelf);
            copy.transform.parent = parent;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType());
                copy.Attach(n);
                map[c] = n;
            }
            foreach (Transform child in source.transform.Children) CopyTree(child.gameObject, copy.transform, map);
            return copy;
        }

        private static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            // Every instance field is copied, including private and unserialized ones, and a
            // referenced list or array is shared with the original unless it is in the map. Unity
            // copies only serialized fields and gives the clone its own lists and arrays.
            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
                if (t != typeof(MonoBehaviour))
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(from);
                    object mapped;
                    if (v != null && map.TryGetValue(v, out mapped)) v = mapped;
                    f.SetValue(to, v);
                }
        }
    }

    public static class Time
    {
        public static float time, deltaTime, unscaledTime, unscaledDeltaTime;
        public static float timeScale = 1;
        public static float fixedDeltaTime = 0.02f;
        public static int frameCount;
        internal static void Reset() { time = deltaTime = unscaledTime = unscaledDeltaTime = 0; timeScale = 1; }
    }

    public static class Application
    {
        public static int loadedLevel;
        public static int targetFrameRate = -1;
        /// <summary>Loads the scene at the end of the frame.</summary>
        public static void LoadLevel(int level) { Engine.RequestLevel(level); }
    }

    public static class QualitySettings { public static int vSyncCount = 1; }
    public static class RenderSettings { public static bool fog; }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        /// <summary>
        /// The context object is ignored in this stub, whereas Unity uses it to select that object
        /// in the editor when the message is clicked.
        /// </summary>
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogException(Exception e)
        {
            Engine.exceptions++;
            Console.WriteLine("Exception: " + e);
        }
    }

    public static class PlayerPrefs
    {
        /// <summary>The file, in the working folder, that keeps the preferences between runs.</summary>
        public const string file = "PlayerPrefs.txt";
        private static Dictionary<string, int> values;

        private static Dictionary<string, int> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, int>();
                    if (File.Exists(file))
                        foreach (string line in File.ReadAllLines(file))
                        {
                            int eq = line.LastIndexOf('=');
                            int v;
                            if (eq > 0 && int.TryParse(line.Substring(eq + 1), out v)) values[line.Substring(0, eq)] = v;
                        }
                }
                return values;
            }
        }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { int v; return Values.TryGetValue(key, out v) ? v : defaultValue; }
        public static void SetInt(string key, int value) { Values[key] = value; }
        /// <summary>
        /// This stub keeps only integer values, and they reach the file only through Save. Unity
        /// also writes preferences out when the application quits, and keeps them in a per-platform
        /// store rather than in a file in the working folder.
        /// </summary>
        public static void Save() { File.WriteAllLines(file, Values.OrderBy(p => p.Key).Select(p => p.Key + "=" + p.Value)); }
        /// <summary>Clears the keys in memory; the file changes at the next Save.</summary>
        public static void DeleteAll() { values = new Dictionary<string, int>(); }
        /// <summary>Stand-in only: every key and value, for the host to print.</summary>
        public static IEnumerable<KeyValuePair<string, int>> entries { get { return Values.OrderBy(p => p.Key); } }
    }

    public static class Resources
    {
        private static Dictionary<string, Object> assets = new Dictionary<string, Object>();

        /// <summary>A prefab the host registered under the path, else a blank placeholder asset
        /// named after the path's last part.</summary>
        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T) == typeof(GameObject))
            {
                GameObject prefab;
                return Engine.prefabs.TryGetValue(path, out prefab) ? prefab as T : null;
            }
            string key = typeof(T).Name + ":" + path;
            Object asset;
            if (!assets.TryGetValue(key, out asset))
            {
                // For any type other than GameObject, a path that nobody registered yields a new
                // blank asset here, whereas Unity returns null when nothing is found at the path.
                asset = (Object)Activator.CreateInstance(typeof(T));
                asset.name = path.Substring(path.LastIndexOf('/') + 1);
                assets[key] = asset;
            }
            return (T)asset;
        }
    }
}
