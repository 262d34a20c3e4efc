/*
 * Stand-in for the Unity engine's player loop: the object registry, Awake/OnEnable/Start, the frame
 * (FixedUpdate, physics messages, Update, Invoke and coroutines, LateUpdate), end-of-frame destroys
 * and scene loads, SendMessage, Instantiate, and the host's side: scene builders, Step, the log.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static bool s_buildingAsset;
        static readonly List<GameObject> s_objects = new List<GameObject>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<float, Action>> s_invokes = new List<KeyValuePair<float, Action>>();
        static readonly List<KeyValuePair<float, Object>> s_destroys = new List<KeyValuePair<float, Object>>();
        static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
        static int s_building;
        static string s_pendingScene;

        /// <summary>Every line the engine logged, for the host and tests.</summary>
        public static readonly List<string> log = new List<string>();
        public static bool echo = true;
        public static bool quit;
        public static int frameCount;
        /// <summary>Exceptions thrown by scripts: logged as Unity does, and kept here.</summary>
        public static readonly List<Exception> errors = new List<Exception>();

        public static void Log(string line)
        {
            log.Add(line);
            if (echo) Console.WriteLine(line);
        }

        // ---- host side ----
        public static void RegisterScene(string name, Action builder) { s_scenes[name] = builder; }

        /// <summary>Builds objects as the editor's scene or prefab would hold them: no Awake until done.</summary>
        public static void Build(Action builder)
        {
            int first = s_objects.Count;
            s_building++;
            try { builder(); } finally { s_building--; }
            if (s_building == 0) foreach (GameObject go in s_objects.Skip(first).ToList()) Activate(go, false);
        }

        /// <summary>A prefab: objects that are assets, outside the scene, until instantiated.</summary>
        public static GameObject Prefab(Func<GameObject> builder)
        {
            s_buildingAsset = true;
            try { return builder(); } finally { s_buildingAsset = false; }
        }

        public static void LoadLevelNow(string name)
        {
            foreach (GameObject go in s_objects.Where(g => g.transform.parent == null && !g.m_keepOnLoad).ToList()) DestroyNow(go);
            Application.loadedLevelName = name;
            Log("Scene: " + name);
            Build(s_scenes[name]);
        }

        public static void Step(float dt)
        {
            Time.deltaTime = dt;
            Time.time += dt;
            RunStarts();
            foreach (Behaviour b in Running()) Call(b, "FixedUpdate");
            // FixedUpdate and one physics pass run exactly once per Step, using the frame's dt;
            // Unity runs them zero or more times per frame on its own fixed timestep.
            Physics.Simulate();
            foreach (Behaviour b in Running()) Call(b, "Update");
            foreach (var inv in s_invokes.Where(i => i.Key <= Time.time + 1e-4f).ToList()) { s_invokes.Remove(inv); inv.Value(); }
            foreach (Coroutine c in s_coroutines.ToList()) if (!c.m_done && c.m_resumeAt <= Time.time + 1e-4f) Resume(c);
            s_coroutines.RemoveAll(c => c.m_done);
            foreach (Behaviour b in Running()) Call(b, "LateUpdate");
            foreach (var d in s_destroys.Where(d => d.Key <= Time.time + 1e-4f).ToList()) { s_destroys.Remove(d); DestroyNow(d.Value); }
            if (s_pendingScene != null) { string n = s_pendingScene; s_pendingScene = null; LoadLevelNow(n); }
            Input.EndFrame();
            frameCount++;
        }

        // ---- registry and lifecycle ----
        internal static void Register(GameObject go) { if (!go.m_isAsset) s_objects.Add(go); }
        internal static IEnumerable<GameObject> Live() { return s_objects.Where(g => g.activeInHierarchy).ToList(); }
        public static IEnumerable<GameObject> All() { return s_objects.Where(g => !g.m_destroyed).ToList(); }
        static List<Behaviour> Running()
        {
            return s_objects.Where(g => g.activeInHierarchy).SelectMany(g => g.m_components.OfType<Behaviour>())
                .Where(b => b.enabled && b.m_started && !b.m_destroyed).ToList();
        }

        static void RunStarts()
        {
            List<Behaviour> todo;
            while ((todo = s_objects.Where(g => g.activeInHierarchy).SelectMany(g => g.m_components.OfType<Behaviour>())
                       .Where(b => b.enabled && !b.m_started && !b.m_destroyed).ToList()).Count > 0)
                foreach (Behaviour b in todo) if (!b.m_started && b.isActiveAndEnabled) { b.m_started = true; Call(b, "Start"); }
        }

        static void Activate(GameObject go, bool deep)
        {
            if (go.m_isAsset || !go.activeInHierarchy) return;
            foreach (Behaviour b in go.m_components.OfType<Behaviour>().ToList())
            {
                if (!b.m_awoken) { b.m_awoken = true; Call(b, "Awake"); }
                if (b.enabled && !b.m_onEnableSent && go.activeInHierarchy) { b.m_onEnableSent = true; Call(b, "OnEnable"); }
            }
            if (deep) foreach (Transform c in go.transform.m_children.ToList()) Activate(c.gameObject, true);
        }

        static void Deactivate(GameObject go)
        {
            foreach (Behaviour b in go.m_components.OfType<Behaviour>().ToList())
                if (b.m_onEnableSent) { b.m_onEnableSent = false; Call(b, "OnDisable"); }
            s_coroutines.Where(c => c.m_owner.gameObject == go).ToList().ForEach(c => c.m_done = true);
            foreach (Transform c in go.transform.m_children.ToList()) if (c.gameObject.m_active) Deactivate(c.gameObject);
        }

        internal static void SetActive(GameObject go, bool value)
        {
            if (go.m_active == value) return;
            bool was = go.activeInHierarchy;
            go.m_active = value;
            if (s_building > 0) return;
            if (!was && go.activeInHierarchy) Activate(go, true);
            else if (was && !go.activeInHierarchy) { go.m_active = true; Deactivate(go); go.m_active = false; }
        }

        internal static void ComponentAdded(Component c)
        {
            if (s_building == 0 && c is Behaviour && c.gameObject.activeInHierarchy) Activate(c.gameObject, false);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!b.gameObject.activeInHierarchy || s_building > 0) return;
            if (b.enabled && !b.m_onEnableSent) { b.m_onEnableSent = true; Call(b, "OnEnable"); }
            else if (!b.enabled && b.m_onEnableSent) { b.m_onEnableSent = false; Call(b, "OnDisable"); }
        }

        // ---- messages ----
        static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();
        static MethodInfo Method(Type t, string name, int args)
        {
            string key = t.FullName + "." + name + "/" + args;
            MethodInfo m;
            if (!s_methods.TryGetValue(key, out m))
            {
                for (Type x = t; x != null && m == null; x = x.BaseType)
                    m = x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                         .FirstOrDefault(mi => mi.Name == name && mi.GetParameters().Length == args);
                s_methods[key] = m;
            }
            return m;
        }

        static bool Call(Component target, string name, object[] args = null)
        {
            MethodInfo m = Method(target.GetType(), name, args == null ? 0 : args.Length);
            if (m == null) return false;
            try
            {
                object r = m.Invoke(target, args);
                if (r is IEnumerator && target is MonoBehaviour) StartCoroutine((MonoBehaviour)target, (IEnumerator)r);
            }
            catch (TargetInvocationException e) { Fail(e.InnerException); }
            return true;
        }

        static void Fail(Exception e)
        {
            errors.Add(e);
            Log("Exception: " + e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n').FirstOrDefault()?.Trim());
        }

        internal static void SendMessage(GameObject go, string name, object[] args, bool require)
        {
            bool found = false;
            foreach (MonoBehaviour b in go.m_components.OfType<MonoBehaviour>().ToList())
                if (!b.m_destroyed) found |= Call(b, name, args);
            if (!found && require) Log("Error: SendMessage " + name + " has no receiver on " + go.name);
        }

        /// <summary>Applies a message to every behaviour of every live object (OnApplicationQuit).</summary>
        internal static void Broadcast(string name)
        {
            foreach (GameObject go in Live()) SendMessage(go, name, null, false);
        }

        // ---- Invoke and coroutines ----
        internal static void Invoke(MonoBehaviour b, string name, float t)
        {
            s_invokes.Add(new KeyValuePair<float, Action>(Time.time + t, () => { if (b) Call(b, name); }));
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { m_owner = owner };
            c.m_stack.Push(routine);
            s_coroutines.Add(c);
            Resume(c);
            return c;
        }

        static void Resume(Coroutine c)
        {
            if (c.m_owner.m_destroyed || !c.m_owner.gameObject.activeInHierarchy) { c.m_done = true; return; }
            while (c.m_stack.Count > 0)
            {
                IEnumerator top = c.m_stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Fail(e); c.m_done = true; return; }
                if (!more) { c.m_stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator) { c.m_stack.Push((IEnumerator)y); continue; }
                WaitForSeconds w = y as WaitForSeconds;
                // Anything yielded that is neither an IEnumerator nor WaitForSeconds, such as null
                // or a Coroutine from StartCoroutine, waits only 0.001 s here, whereas Unity waits
                // for a yielded Coroutine to finish. With the 1e-4 slack in Step, that wait ends
                // on the next Step only if its dt is at least 0.0009.
                c.m_resumeAt = Time.time + (w != null ? w.m_seconds : 0.001f);
                return;
            }
            c.m_done = true;
        }

        // ---- destroy, instantiate, scenes ----
        internal static void Destroy(Object obj, float t)
        {
            if (ReferenceEquals(obj, null)) return;
            s_destroys.Add(new KeyValuePair<float, Object>(Time.time + t, obj));
        }

        static void DestroyNow(Object obj)
        {
            if (obj.m_destroyed) return;
            GameObject go = obj as GameObject;
            if (go == null)
            {
                Component c = (Component)obj;
                if (c is Behaviour && ((Behaviour)c).m_onEnableSent) Call(c, "OnDisable");
                c.m_destroyed = true;
                c.gameObject.m_components.Remove(c);
                return;
            }
            if (go.activeInHierarchy) Deactivate(go);
            foreach (Transform child in go.transform.m_children.ToList()) DestroyNow(child.gameObject);
            foreach (Component c in go.m_components) { if (c is MonoBehaviour && ((Behaviour)c).m_awoken) Call(c, "OnDestroy"); c.m_destroyed = true; }
            s_coroutines.Where(c => c.m_owner.gameObject == (object)go).ToList().ForEach(c => c.m_done = true);
            go.m_destroyed = true;
            if (go.transform.m_parent != null) go.transform.m_parent.m_children.Remove(go.transform);
            s_objects.Remove(go);
        }

        internal static void LoadLevel(string name) { s_pendingScene = name; }

        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject clone = null;
            Build(() =>
            {
                clone = CloneTree(source, null, map);
                foreach (var pair in map.ToList()) if (pair.Key is Component) CopyFields((Component)pair.Key, (Component)pair.Value, map);
                clone.name = source.name + "(Clone)";
                if (position.HasValue) clone.transform.position = position.Value;
                if (rotation.HasValue) clone.transform.rotation = rotation.Value;
            });
            return original is GameObject ? (Object)clone : map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(src.name) { tag = src.tag };
            go.m_active = src.m_active;
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.m_parent = parent;
            if (parent != null) parent.m_children.Add(go.transform);
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            foreach (Component c in src.m_components.Skip(1))
            {
                Component n = (Component)Activator.CreateInstance(c.GetType());
                n.m_gameObject = go;
                go.m_components.Add(n);
                map[c] = n;
            }
            foreach (Transform child in src.transform.m_children) CloneTree(child.gameObject, go.transform, map);
            return go;
        }

        /// <summary>Copies what Unity serializes: public fields of scripts, all state of engine parts.</summary>
        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            if (src is Transform) return;
            bool script = src is MonoBehaviour;
            for (Type t = src.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (script && !f.IsPublic) continue;
                    if (f.DeclaringType == typeof(Behaviour) && f.Name != "m_enabled") continue;
                    f.SetValue(dst, Remap(f.GetValue(src), map));
                }
        }

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            Object o = v as Object;
            if (!ReferenceEquals(o, null)) { Object n; return map.TryGetValue(o, out n) ? n : o; }
            Array a = v as Array;
            if (a != null && typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
            {
                Array copy = (Array)a.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            return v is Array ? ((Array)v).Clone() : v;
        }
    }

    public static class Time
    {
        public static float deltaTime, time;
    }

    public static class Debug
    {
        public static void Log(object message) { Engine.Log("Debug: " + message); }
        public static void LogError(object message) { Engine.Log("Error: " + message); }
    }

    public enum RuntimePlatform { OSXPlayer, WindowsPlayer, IPhonePlayer, Android, WP8Player, MetroPlayerARM }

    public static class Application
    {
        /// <summary>
        /// Always the Windows player unless the host sets it, so code that checks for Android or
        /// iPhone takes its other branch, where Unity reports the platform actually running.
        /// </summary>
        public static RuntimePlatform platform = RuntimePlatform.WindowsPlayer;
        public static int targetFrameRate;
        /// <summary>
        /// A fixed relative folder, so saved files land in the working directory; Unity gives a
        /// per-user folder for the application.
        /// </summary>
        public static string persistentDataPath = ".";
        /// <summary>
        /// A fixed value; Unity gives the identifier set in the player settings.
        /// </summary>
        public static string bundleIdentifier = "com.example.runner";
        public static string loadedLevelName;
        public static readonly List<string> openedURLs = new List<string>();

        public static void LoadLevel(string name) { Engine.LoadLevel(name); }
        /// <summary>
        /// Nothing is opened here: the URL is only recorded and logged, where Unity hands it to the
        /// system.
        /// </summary>
        public static void OpenURL(string url) { openedURLs.Add(url); Engine.Log("OpenURL: " + url); }
        /// <summary>
        /// OnApplicationQuit goes out at once and the program keeps running until the host reads
        /// quit; Unity closes the player itself.
        /// </summary>
        public static void Quit()
        {
            Engine.Broadcast("OnApplicationQuit");
            Engine.Log("Quit");
            Engine.quit = true;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed size; Unity reports the real screen or window.
        /// </summary>
        public static int width = 800, height = 480;
    }

    public enum KeyCode { None, Escape, Menu }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
    }

    /// <summary>Input that the host sets; the Down and Up states last one frame.</summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        public static Vector3 acceleration;
        static bool s_button, s_down, s_up;
        static readonly HashSet<KeyCode> s_keys = new HashSet<KeyCode>();

        /// <summary>
        /// No touch is ever reported here, and GetTouch gives a default touch for any index, where
        /// Unity throws for an index out of range.
        /// </summary>
        public static int touchCount { get { return 0; } }
        public static Touch GetTouch(int index) { return new Touch(); }
        /// <summary>
        /// Only button 0 is tracked, so every other button always reads false here.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && s_down; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && s_up; }
        public static bool GetKeyDown(KeyCode key) { return s_keys.Contains(key); }

        public static void SetMouseButton(bool pressed, Vector3 position)
        {
            mousePosition = position;
            if (pressed != s_button) { if (pressed) s_down = true; else s_up = true; }
            s_button = pressed;
        }
        public static void PressKey(KeyCode key) { s_keys.Add(key); }
        internal static void EndFrame() { s_down = s_up = false; s_keys.Clear(); }
    }
}
