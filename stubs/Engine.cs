// Stand-in for the Unity engine (not Unity): the player loop (messages, frames, coroutines, Invoke, Destroy,
// scenes) and the small driver that the host program and the tests use to run it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Every frame advances time by exactly this 1/60 s, whereas Unity uses the measured length
        /// of each frame.
        /// </summary>
        public const float FrameTime = 1f / 60f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour owner, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<(Object obj, float time)> destroys = new List<(Object, float)>();
        static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static int building, pendingScene = -1;
        internal static int activeScene = -1, frameCount;

        public static readonly List<string> GuiDrawn = new List<string>();
        public static bool QuitRequested;
        public static string ActiveScene => activeScene < 0 ? "" : scenes[activeScene].name;
        internal static int ActiveSceneIndex => activeScene;

        public static void Reset()
        {
            foreach (GameObject go in objects) Kill(go);
            objects.Clear(); coroutines.Clear(); invokes.Clear(); destroys.Clear(); scenes.Clear(); GuiDrawn.Clear();
            building = 0; pendingScene = activeScene = -1; frameCount = 0;
            QuitRequested = false;
            Time.Reset();
            Input.Reset();
            PlayerPrefs.prefs.Clear();
            PlayerPrefs.file = null;
            Random.InitState(0);
            Physics2D.Reset();
            Screen.Reset();
            Cursor.visible = true;
            Application.ClearLog();
        }

        // the player program keeps the preferences in a file (tests keep them in memory only)
        public static void KeepPrefs(string path) { PlayerPrefs.Load(path); }
        public static void RegisterScene(string name, Action build) { scenes.Add((name, build)); }
        public static void LoadScene(string name) { LoadScene(SceneIndex(name)); }
        public static void LoadScene(int index)
        {
            pendingScene = -1;
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && !go.transform.root.gameObject.persistent) Destroy(go);
            objects.RemoveAll(o => o.destroyed);
            activeScene = index;
            building++;
            try { scenes[index].build(); }
            finally { building--; }
            foreach (GameObject go in objects.ToArray())
                if (go.activeInHierarchy) foreach (Component c in go.components.ToArray())
                        if (c is MonoBehaviour mb) Awaken(mb);
            RunDestroys();
        }
        internal static int SceneIndex(string name) => scenes.FindIndex(s => s.name == name);
        internal static void RequestScene(int index)
        {
            if (index < 0 || index >= scenes.Count) throw new ArgumentException("Scene couldn't be loaded: not in the build settings");
            pendingScene = index;
        }

        public static GameObject Prefab(string name)
        {
            GameObject go = new GameObject(name);
            MakePrefab(go);
            return go;
        }
        internal static void MakePrefab(GameObject go)
        {
            go.prefab = true;
            objects.Remove(go);
            foreach (Transform child in go.transform.children) MakePrefab(child.gameObject);
        }

        public static void SetInput(string name, bool down) { Input.Set(name, down); }
        public static void SetMouseWorld(Vector2 world) { Input.mousePosition = Camera.main.WorldToScreenPoint(world); }
        public static void Frames(int n) { for (int i = 0; i < n && !QuitRequested; i++) Frame(); }

        public static void Frame()
        {
            frameCount++;
            Time.Advance(FrameTime);
            GuiDrawn.Clear();
            foreach (MonoBehaviour mb in Live())
                if (!mb.started && Runs(mb)) { mb.started = true; Send(mb, "Start"); }
            if (Time.timeScale > 0)
            {
                // Here FixedUpdate and the physics step run exactly once per frame, with
                // Time.deltaTime at 1/60 s when timeScale is 1. Unity runs FixedUpdate zero or
                // more times per frame on its fixed timestep, 0.02 s by default, and reports that
                // step as Time.deltaTime inside FixedUpdate.
                Each("FixedUpdate");
                Physics2D.Step(Time.deltaTime);
            }
            Each("Update");
            StepCoroutines();
            RunInvokes();
            Each("OnGUI");
            RunDestroys();
            if (pendingScene >= 0) LoadScene(pendingScene);
            Input.EndFrame();
        }

        static List<MonoBehaviour> Live()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToArray())
                if (go.activeInHierarchy) foreach (Component c in go.components) if (c is MonoBehaviour mb) list.Add(mb);
            return list;
        }
        static bool Runs(MonoBehaviour mb) => !mb.destroyed && mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy;
        static void Each(string message)
        {
            foreach (MonoBehaviour mb in Live()) if (mb.started && Runs(mb)) Send(mb, message);
        }

        internal static bool IsLive(GameObject go) => building == 0 && !go.prefab && !go.destroyed;

        // Messages are found by name, any access, on the most derived class that declares them.
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (m.Name == name) { found = m; break; }
            return methods[(type, name)] = found;
        }
        internal static object Send(MonoBehaviour mb, string message, params object[] args)
        {
            MethodInfo m = FindMethod(mb.GetType(), message);
            if (m == null) return null;
            try { return m.Invoke(mb, m.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
        }

        internal static void Awaken(MonoBehaviour mb)
        {
            if (!mb.awoken) { mb.awoken = true; Send(mb, "Awake"); }
            if (mb.enabled && !mb.enableCalled && !mb.destroyed && mb.gameObject.activeInHierarchy) { mb.enableCalled = true; Send(mb, "OnEnable"); }
        }
        static void Disable(MonoBehaviour mb)
        {
            if (!mb.enableCalled) return;
            mb.enableCalled = false;
            Send(mb, "OnDisable");
        }
        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (!IsLive(mb.gameObject) || !mb.gameObject.activeInHierarchy) return;
            if (mb.enabled) Awaken(mb); else Disable(mb);
        }
        internal static void ActivationChanged(GameObject go, bool wasActive)
        {
            if (!IsLive(go) || wasActive == go.activeInHierarchy) return;
            foreach (GameObject o in ActiveSubtree(go))
                foreach (Component c in o.components.ToArray())
                    if (c is MonoBehaviour mb)
                    {
                        if (wasActive) { Disable(mb); StopCoroutines(mb); }
                        else Awaken(mb);
                    }
        }
        static List<GameObject> ActiveSubtree(GameObject go)
        {
            List<GameObject> list = new List<GameObject> { go };
            foreach (Transform child in go.transform.children) if (child.gameObject.active) list.AddRange(ActiveSubtree(child.gameObject));
            return list;
        }

        // Instantiate: copies the hierarchy with every serialized field and re-points references into it.
        internal static T Clone<T>(T original, Action<Transform> place) where T : Object
        {
            GameObject src = original as GameObject ?? (original as Component).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            building++;
            GameObject copy;
            try
            {
                copy = CloneTree(src, map);
                copy.name = src.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> pair in map)
                    if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
                place?.Invoke(copy.transform);
            }
            finally { building--; }
            if (IsLive(copy) && copy.activeInHierarchy)
                foreach (GameObject o in ActiveSubtree(copy))
                    foreach (Component c in o.components.ToArray()) if (c is MonoBehaviour mb) Awaken(mb);
            return (T)map[original];
        }
        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            go.active = src.active;
            Transform t = go.transform, st = src.transform;
            t.localPos = st.localPos; t.localAngle = st.localAngle; t.scale = st.scale;
            ((RectTransform)t).sizeDelta = ((RectTransform)st).sizeDelta;
            map[src] = go; map[st] = t;
            foreach (Component c in src.components)
                if (!(c is Transform))
                {
                    Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                    go.Attach(cc);
                    map[c] = cc;
                }
            foreach (Transform child in st.children)
            {
                GameObject cg = CloneTree(child.gameObject, map);
                cg.transform.parentT = t;
                t.children.Add(cg.transform);
            }
            return go;
        }
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
                if (t != typeof(MonoBehaviour)) foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    bool engine = t.Assembly == typeof(Engine).Assembly;
                    bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField));
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || (!engine && !serialized) || f.IsInitOnly) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
        }
        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            if (value is Array a)
            {
                Array copy = (Array)a.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Remap(item, map));
                return copy;
            }
            // Any other reference, such as a serializable class instance or a dictionary, ends up
            // shared between original and copy here. Unity's Instantiate gives the copy new
            // instances of serializable classes and does not copy a dictionary at all.
            return value;
        }

        // Coroutines and Invoke
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Step(c);
            return c;
        }
        static void Step(Coroutine c)
        {
            if (!c.routine.MoveNext()) { c.done = true; return; }
            object y = c.routine.Current;
            c.yieldFrame = frameCount;
            c.resumeAt = y is WaitForSeconds w ? Time.time + w.seconds : 0;
            c.resumeAtRealtime = y is WaitForSecondsRealtime r ? Time.unscaledTime + r.seconds : 0;
            c.waitingFor = y as Coroutine;
        }
        static void StopCoroutines(MonoBehaviour mb) { foreach (Coroutine c in coroutines) if (c.owner == mb) c.done = true; }
        static void StepCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.owner.destroyed) c.done = true;
                if (c.done || c.yieldFrame == frameCount || Time.time < c.resumeAt || Time.unscaledTime < c.resumeAtRealtime
                    || (c.waitingFor != null && !c.waitingFor.done)) continue;
                Step(c);
            }
            coroutines.RemoveAll(c => c.done);
        }
        static void RunInvokes()
        {
            List<(MonoBehaviour owner, string method, float time)> due = invokes.FindAll(i => i.time <= Time.time);
            due.Sort((a, b) => a.time.CompareTo(b.time));
            foreach (var i in due)
            {
                if (!invokes.Remove(i) || i.owner.destroyed) continue;
                MethodInfo m = FindMethod(i.owner.GetType(), i.method);
                if (m == null) Debug.LogError("Trying to Invoke method " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
                else Send(i.owner, i.method);
            }
        }

        // Destroy
        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (!ReferenceEquals(obj, null)) destroys.Add((obj, Time.time + t));
        }
        static void RunDestroys()
        {
            foreach (var d in destroys.ToArray())
                if (d.time <= Time.time && destroys.Remove(d)) Destroy(d.obj);
            objects.RemoveAll(o => o.destroyed);
        }
        /// <summary>
        /// No OnDestroy message is sent here for destroyed objects or components, unlike Unity,
        /// which calls OnDestroy on each destroyed MonoBehaviour that had been awoken.
        /// </summary>
        static void Destroy(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy && IsLive(go)) { go.active = false; ActivationChanged(go, true); }
                go.transform.parentT?.children.Remove(go.transform);
                go.transform.parentT = null;
                Kill(go);
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour mb) { Disable(mb); StopCoroutines(mb); }
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else if (!(obj is Component)) obj.destroyed = true;
        }
        static void Kill(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components) c.destroyed = true;
            foreach (Transform child in go.transform.children) Kill(child.gameObject);
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1;
        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }
        internal static void Reset() { time = unscaledTime = deltaTime = unscaledDeltaTime = 0; timeScale = 1; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { Engine.RequestScene(Engine.SceneIndex(sceneName)); }
        public static void LoadScene(int sceneBuildIndex) { Engine.RequestScene(sceneBuildIndex); }
        public static Scene GetActiveScene() => new Scene { name = Engine.ActiveScene, buildIndex = Engine.ActiveSceneIndex };
    }
}
