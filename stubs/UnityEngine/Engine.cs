// Stand-in for the Unity player: the lifecycle calls, the frame loop with coroutines, Instantiate
// and Destroy, scene loading, and the plain static state (Time, Input, Screen, Application,
// PlayerPrefs, Debug). Engine holds the few calls that are the host's and not Unity's.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Fixed at 20 ms here, where Unity lets scripts change fixedDeltaTime.
        /// </summary>
        public const float fixedDeltaTime = 0.02f;
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeScale = 1f;
    }

    public static class Input
    {
        internal static Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static bool[] mouseButtons = new bool[3];
        internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysPressed = new HashSet<KeyCode>();

        /// <summary>
        /// Returns the last value the host set, which stays until it is changed, with no smoothing.
        /// Unity smooths keyboard axes and gives mouse axes as the movement of the current frame.
        /// </summary>
        public static float GetAxis(string axisName) { float v; return axes.TryGetValue(axisName, out v) ? v : 0f; }
        public static bool GetMouseButton(int button) { return mouseButtons[button]; }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
    }

    public static class Screen
    {
        public static bool lockCursor;
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live in memory, are cleared by Reset and are never written to disk as Unity's
        /// are; only float values exist here.
        /// </summary>
        internal static Dictionary<string, float> values = new Dictionary<string, float>();

        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static float GetFloat(string key) { float v; return values.TryGetValue(key, out v) ? v : 0f; }
        public static void SetFloat(string key, float value) { values[key] = value; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    public static class Application
    {
        public static string loadedLevelName { get; internal set; }

        public static void LoadLevel(string name) { Engine.QueueLoad(name, false); }
        /// <summary>
        /// Completes at the end of the frame in which it was asked for, where Unity loads over
        /// several frames.
        /// </summary>
        public static AsyncOperation LoadLevelAsync(string name) { return Engine.QueueLoad(name, false); }
        public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Engine.QueueLoad(name, true); }
        /// <summary>
        /// Prints the address instead of opening it.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("OpenURL " + url); }
    }

    public class YieldInstruction { }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal float resumeAt;
        internal int frame;
    }

    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static bool loadingAsset;
        internal static float realTime;

        private static List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        private static List<MonoBehaviour> _deferredAwakes = new List<MonoBehaviour>();
        private static List<Coroutine> _coroutines = new List<Coroutine>();
        private static List<Object> _destroyQueue = new List<Object>();
        private static Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
        private static Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        private static Dictionary<string, Type> _types = new Dictionary<string, Type>();
        private static int _deferDepth, _frame;
        private static string _pendingLoad;
        private static bool _pendingAdditive;
        private static AsyncOperation _pendingOperation;

        //=========================================================================================
        // The host's calls
        //=========================================================================================

        public static void RegisterScene(string name, Action build) { _scenes[name] = build; }

        public static void LoadScene(string name) { LoadNow(name, false); }

        public static void SetAxis(string axisName, float value) { Input.axes[axisName] = value; }
        public static void SetMouseButton(int button, bool down) { Input.mouseButtons[button] = down; }
        public static void PressKey(KeyCode key) { Input.keysPressed.Add(key); }

        public static void SetFocus(bool focus)
        {
            foreach (MonoBehaviour mb in _behaviours.ToArray())
                if (Live(mb)) Call(mb, "OnApplicationFocus", focus);
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++) Frame();
        }

        /// <summary>
        /// Empties the world and the engine's static state, for a fresh start between tests.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            objects.Clear(); _behaviours.Clear(); _deferredAwakes.Clear(); _coroutines.Clear(); _destroyQueue.Clear();
            _deferDepth = 0; _pendingLoad = null; _pendingOperation = null;
            Physics.Reset();
            Resources.cache.Clear();
            Time.time = 0; Time.timeScale = 1f;
            Input.axes.Clear(); Input.mouseButtons = new bool[3]; Input.keysDown.Clear(); Input.keysPressed.Clear();
            Screen.lockCursor = false;
            PlayerPrefs.values.Clear();
            // Seeds the random generator with a fixed 0, so runs after Reset draw the same
            // numbers; Unity seeds its generator differently at each launch.
            Random.generator = new System.Random(0);
            Application.loadedLevelName = null;
        }

        //=========================================================================================
        // The frame
        //=========================================================================================

        private static void Frame()
        {
            _frame++;
            // Every frame advances game time by a fixed 20 ms times timeScale, however much real
            // time passes, where Unity measures the actual length of each frame.
            Time.deltaTime = 0.02f * Time.timeScale;
            Time.time += Time.deltaTime;
            realTime += 0.02f;
            Input.keysDown = Input.keysPressed;
            Input.keysPressed = new HashSet<KeyCode>();

            foreach (MonoBehaviour mb in _behaviours.ToArray())
                if (Live(mb) && !mb.started && !Doomed(mb)) { mb.started = true; Call(mb, "Start"); }

            // Runs one FixedUpdate and one physics step per frame whenever time moves, even at a
            // timeScale below 1. Unity runs as many fixed steps as the scaled time since the last
            // step calls for, so it runs fewer when time is slowed.
            if (Time.timeScale > 0)
            {
                foreach (MonoBehaviour mb in _behaviours.ToArray())
                    if (Live(mb) && mb.started) Call(mb, "FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
            }

            foreach (MonoBehaviour mb in _behaviours.ToArray())
                if (Live(mb) && mb.started) Call(mb, "Update");

            StepCoroutines(false);
            StepCoroutines(true);

            while (_destroyQueue.Count > 0)
            {
                Object[] queue = _destroyQueue.ToArray();
                _destroyQueue.Clear();
                foreach (Object o in queue) DestroyNow(o);
            }

            if (_pendingLoad != null)
            {
                string name = _pendingLoad;
                AsyncOperation op = _pendingOperation;
                _pendingLoad = null;
                LoadNow(name, _pendingAdditive);
                op.isDone = true;
            }
            Input.keysDown.Clear();
        }

        private static bool Live(MonoBehaviour mb) { return !mb.destroyed && mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy; }

        private static bool Doomed(Component c)
        {
            if (c.pendingDestroy) return true;
            for (Transform t = c.transform; t != null; t = t.parent)
                if (t.gameObject.pendingDestroy) return true;
            return false;
        }

        // Finds the method by name, most-derived first, private ones included, and calls it with
        // the argument when it takes one.
        internal static void Call(MonoBehaviour mb, string name, object arg = null)
        {
            MethodInfo method;
            if (!_methods.TryGetValue((mb.GetType(), name), out method))
            {
                for (Type t = mb.GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                        if (m.Name == name && m.GetParameters().Length <= 1) { method = m; break; }
                _methods[(mb.GetType(), name)] = method;
            }
            if (method == null) return;
            try { method.Invoke(mb, method.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Console.WriteLine("Exception in " + mb.GetType() + "." + name + ": " + e.InnerException); }
        }

        //=========================================================================================
        // Lifecycle
        //=========================================================================================

        internal static void Added(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null) return;
            _behaviours.Add(mb);
            if (_deferDepth > 0) _deferredAwakes.Add(mb);
            else if (c.gameObject.activeInHierarchy) Awake(mb);
        }

        internal static void Activated(GameObject go)
        {
            if (_deferDepth > 0) return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour && !((MonoBehaviour)c).awoken && go.activeInHierarchy) Awake((MonoBehaviour)c);
            foreach (Transform child in go.transform)
                if (child.gameObject.activeInHierarchy) Activated(child.gameObject);
        }

        private static void Awake(MonoBehaviour mb)
        {
            if (mb.awoken || mb.destroyed) return;
            mb.awoken = true;
            Call(mb, "Awake");
        }

        // Awake waits until a whole copy or scene is built, then runs in the order of creation.
        private static void Deferred(Action build)
        {
            _deferDepth++;
            try { build(); }
            finally { _deferDepth--; }
            if (_deferDepth > 0) return;
            List<MonoBehaviour> awakes = _deferredAwakes;
            _deferredAwakes = new List<MonoBehaviour>();
            foreach (MonoBehaviour mb in awakes)
                if (mb.gameObject.activeInHierarchy) Awake(mb);
        }

        internal static Object Instantiate(Object original, Action<GameObject> place = null)
        {
            GameObject source = (GameObject)original, copy = null;
            Deferred(delegate
            {
                Dictionary<Object, Object> map = new Dictionary<Object, Object>();
                copy = Copy(source, null, map);
                foreach (KeyValuePair<Object, Object> pair in map)
                    if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
                copy.name = source.name + "(Clone)";
                if (place != null) place(copy);
            });
            return copy;
        }

        private static GameObject Copy(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            go.activeSelf = source.activeSelf;
            map[source] = go;
            map[source.transform] = go.transform;
            if (parent != null) go.transform.AttachTo(parent);
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components)
                if (!(c is Transform)) map[c] = go.AddComponent(c.GetType());
            foreach (Transform child in source.transform) Copy(child.gameObject, go.transform, map);
            return go;
        }

        // Copies the values a prefab can hold: plain values, and objects, pointed at their copies
        // when they are part of the copied tree.
        private static void CopyFields(Object source, Object target, Dictionary<Object, Object> map)
        {
            for (Type t = source.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    object value = f.GetValue(source);
                    Object mapped;
                    if (value is Object && map.TryGetValue((Object)value, out mapped)) value = mapped;
                    // Copies only value types, strings and engine objects. Lists, arrays and other
                    // references keep the new component's own values, where Unity's Instantiate
                    // also copies serialized lists and arrays.
                    if (f.FieldType.IsValueType || value is string || value is Object) f.SetValue(target, value);
                }
        }

        internal static void Destroy(Object obj)
        {
            if (obj == null) return;
            obj.pendingDestroy = true;
            _destroyQueue.Add(obj);
        }

        private static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            GameObject go = o as GameObject;
            if (go != null)
            {
                go.transform.Detach();
                DestroyTree(go);
            }
            else
            {
                Kill((Component)o);
                ((Component)o).gameObject.components.Remove((Component)o);
            }
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray()) Kill(c);
            go.destroyed = true;
            objects.Remove(go);
            foreach (Transform child in go.transform) DestroyTree(child.gameObject);
        }

        private static void Kill(Component c)
        {
            if (c.destroyed) return;
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && mb.awoken) Call(mb, "OnDestroy");
            c.destroyed = true;
            if (mb != null) _behaviours.Remove(mb);
        }

        //=========================================================================================
        // Coroutines
        //=========================================================================================

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = owner, routine = routine };
            _coroutines.Add(c);
            Step(c);
            return c;
        }

        private static void Step(Coroutine c)
        {
            c.frame = _frame;
            bool more = false;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Console.WriteLine("Exception in coroutine of " + c.owner.GetType() + ": " + e); }
            if (!more) { _coroutines.Remove(c); return; }
            c.wait = c.routine.Current;
            if (c.wait is WaitForSeconds) c.resumeAt = Time.time + ((WaitForSeconds)c.wait).seconds;
        }

        private static void StepCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in _coroutines.ToArray())
            {
                if (c.owner == null) { _coroutines.Remove(c); continue; }
                if (endOfFrame != (c.wait is WaitForEndOfFrame) || (!endOfFrame && c.frame == _frame)) continue;
                if (c.wait is WaitForSeconds && Time.time < c.resumeAt) continue;
                if (c.wait is AsyncOperation && !((AsyncOperation)c.wait).isDone) continue;
                Step(c);
            }
        }

        //=========================================================================================
        // Scenes
        //=========================================================================================

        internal static AsyncOperation QueueLoad(string name, bool additive)
        {
            _pendingLoad = name;
            _pendingAdditive = additive;
            _pendingOperation = new AsyncOperation();
            return _pendingOperation;
        }

        private static void LoadNow(string name, bool additive)
        {
            if (!_scenes.ContainsKey(name)) { Debug.Log("Scene not registered: " + name); return; }
            if (!additive)
            {
                foreach (GameObject go in objects.ToArray())
                    if (go.transform.parent == null && !go.keepOnLoad && !go.destroyed) { go.transform.Detach(); DestroyTree(go); }
                Application.loadedLevelName = name;
            }
            Deferred(_scenes[name]);
        }

        internal static Type FindType(string name)
        {
            Type type;
            if (!_types.TryGetValue(name, out type))
            {
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                    if (!a.IsDynamic && !a.GetName().Name.StartsWith("System"))
                        foreach (Type t in a.GetExportedTypes())
                            if (t.Name == name && typeof(Object).IsAssignableFrom(t)) type = t;
                _types[name] = type;
            }
            return type;
        }
    }
}
