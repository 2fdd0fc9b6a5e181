// Stand-in for Unity's engine (UnityEngine), which can't be had here. EngineHost is not Unity API: it is the
// handle that the host program and the tests use to do the engine's part, stepping frames with a delta time,
// pressing keys, building scenes and pointing the data folders at this machine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<(Object obj, float time)> s_DestroyQueue = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
        static string s_PendingScene;
        static string s_ActiveScene = string.Empty;

        /// <summary>Builds in code the objects of the named scene; set by the host.</summary>
        public static Action<string> SceneBuilder;
        /// <summary>The scenes of the build, by build index.</summary>
        public static readonly List<string> Scenes = new List<string>();
        /// <summary>Exceptions thrown by the game's scripts; the engine logs them and goes on, as Unity does.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        public static bool QuitRequested { get; internal set; }
        public static event Action<string> LogWritten;

        public static string DataPath = System.IO.Path.Combine(AppContext.BaseDirectory, "Data");
        public static string PersistentDataPath = System.IO.Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "SBJB2TE");
        /// <summary>The platform the engine reports: the desktop build.</summary>
        public static RuntimePlatform Platform = RuntimePlatform.WindowsPlayer;
        public static string ResourcesPath = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");

        internal static bool IsLoadPending => s_PendingScene != null;

        // ---------------------------------------------------------------- frames

        /// <summary>Runs one frame: Start, Update, coroutines, Invoke, LateUpdate, OnGUI, end of frame.</summary>
        public static void Step(float deltaTime)
        {
            ProcessPendingScene();
            Time.Advance(deltaTime);
            Input.BeginFrame();

            List<MonoBehaviour> behaviours = LiveBehaviours();
            foreach (MonoBehaviour mb in behaviours)
                if (!mb.m_Started && IsRunning(mb)) { mb.m_Started = true; Call(mb, "Start"); }
            foreach (MonoBehaviour mb in behaviours)
                if (mb.m_Started && IsRunning(mb)) Call(mb, "Update");

            // Coroutines started in this frame wait for the next one, so the frame's behaviours are all there is to resume.
            foreach (MonoBehaviour mb in behaviours)
            {
                if (!mb.gameObject.activeInHierarchy) continue;
                ResumeCoroutines(mb, false);
                foreach (var inv in mb.m_Invokes.Where(i => i.time <= Time.time).ToList())
                {
                    mb.m_Invokes.Remove(inv);
                    if (!mb.m_Destroyed) Call(mb, inv.method);
                }
            }

            foreach (MonoBehaviour mb in behaviours)
                if (mb.m_Started && IsRunning(mb)) Call(mb, "LateUpdate");

            GUI.BeginFrame();
            foreach (MonoBehaviour mb in behaviours)
                if (mb.m_Started && IsRunning(mb)) Call(mb, "OnGUI");
            GUI.EndFrame();

            foreach (MonoBehaviour mb in LiveBehaviours())
                if (mb.gameObject.activeInHierarchy) ResumeCoroutines(mb, true);

            foreach (var d in s_DestroyQueue.Where(d => d.time <= Time.time).ToList())
            {
                s_DestroyQueue.Remove(d);
                if (d.obj) DestroyNow(d.obj);
            }
            Input.EndFrame();
        }

        /// <summary>Resumes the coroutines that wait for the end of the frame, or else those whose wait is over.</summary>
        static void ResumeCoroutines(MonoBehaviour mb, bool endOfFrame)
        {
            foreach (Coroutine co in mb.m_Coroutines.ToList())
            {
                if (co.m_Done || co.m_EndOfFrame != endOfFrame) continue;
                if (!endOfFrame && ((co.m_Waiting != null && !co.m_Waiting.m_Done) || Time.time < co.m_WakeTime || co.m_YieldFrame >= Time.frameCount)) continue;
                co.m_EndOfFrame = false;
                Advance(mb, co);
            }
            mb.m_Coroutines.RemoveAll(c => c.m_Done);
        }

        static bool IsRunning(MonoBehaviour mb) => !mb.m_Destroyed && mb.m_Awoken && mb.enabled && mb.gameObject.activeInHierarchy;

        static List<MonoBehaviour> LiveBehaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in s_Objects.ToList())
                if (!go.m_Destroyed)
                    foreach (Component c in go.m_Components.ToList())
                        if (c is MonoBehaviour mb && !mb.m_Destroyed) list.Add(mb);
            return list;
        }

        // ---------------------------------------------------------------- input

        /// <summary>Keys pressed for the next frame (down in that frame, up after it).</summary>
        public static void Press(params KeyCode[] keys) => Input.QueueKeys(keys);
        /// <summary>Buttons of the input manager (e.g. "XBOX_ButtonA") pressed for the next frame.</summary>
        public static void PressButton(params string[] buttons) => Input.QueueButtons(buttons);
        /// <summary>An axis of the input manager (e.g. the pad's "XBOX360_ControllerDPadVertical") moved for the next frame.</summary>
        public static void MoveAxis(string axis, float value) => Input.QueueAxis(axis, value);
        /// <summary>The names that Input.GetJoystickNames reports: a pad connected, or "" for none.</summary>
        public static void SetJoysticks(params string[] names) => Input.SetJoysticks(names);
        /// <summary>Clicks, in the next OnGUI pass, the first GUI button whose label starts with this text.</summary>
        public static void ClickGui(string label) => GUI.QueueClick(label);
        /// <summary>The labels of the GUI buttons drawn in the last frame.</summary>
        public static IReadOnlyList<string> GuiButtons => GUI.LastButtons;

        // ---------------------------------------------------------------- screen

        /// <summary>The rendered screen that Texture2D.ReadPixels reads: blank until something paints it.</summary>
        public static void PaintScreen(int x, int y, int width, int height, Color color) => Screen.Paint(x, y, width, height, color);

        // ---------------------------------------------------------------- scenes

        public static void LoadFirstScene() => LoadScene(Scenes[0]);
        internal static void LoadScene(string name) => s_PendingScene = name;
        public static string CurrentScene => s_ActiveScene;

        internal static void ProcessPendingScene()
        {
            if (s_PendingScene == null) return;
            string name = s_PendingScene;
            s_PendingScene = null;
            foreach (GameObject go in s_Objects.ToList())
                if (!go.m_Destroyed && go.transform.parent == null && !go.m_KeepOnLoad) DestroyNow(go);
            s_ActiveScene = name;
            SceneBuilder?.Invoke(name);
        }

        /// <summary>Destroys every object and forgets all engine state, as a new start of the player.</summary>
        public static void Reset()
        {
            foreach (GameObject go in s_Objects.ToList())
                if (!go.m_Destroyed && go.transform.parent == null) DestroyNow(go);
            s_Objects.Clear();
            s_DestroyQueue.Clear();
            s_PendingScene = null;
            s_ActiveScene = string.Empty;
            Exceptions.Clear();
            QuitRequested = false;
            Time.Reset();
            Input.Reset();
            GUI.Reset();
            Screen.Reset();
            PlayerPrefs.Forget();
        }

        // ---------------------------------------------------------------- object registry and life cycle

        internal static void Register(GameObject go)
        {
            s_Objects.Add(go);
        }

        internal static IEnumerable<GameObject> AllObjects() => s_Objects.Where(o => !o.m_Destroyed).ToList();
        /// <summary>Every live game object, for the host's view of the screen.</summary>
        public static IEnumerable<GameObject> Objects => AllObjects();

        internal static void Wake(Component c)
        {
            if (c.m_Awoken || c.m_Destroyed) return;
            c.m_Awoken = true;
            if (c is MonoBehaviour mb)
            {
                Call(mb, "Awake");
                if (mb.enabled && !mb.m_Destroyed && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable");
            }
        }

        internal static void Activate(GameObject go)
        {
            if (go.m_Destroyed || !go.activeInHierarchy) return;
            foreach (Component c in go.m_Components.ToList())
            {
                if (!go.activeInHierarchy) return;
                if (!c.m_Awoken) Wake(c);
                else if (c is MonoBehaviour mb && mb.enabled && !mb.m_Destroyed) Call(mb, "OnEnable");
            }
            foreach (Transform child in go.transform.Children)
                if (child.gameObject.m_ActiveSelf) Activate(child.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToList())
                if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed)
                {
                    if (mb.enabled) Call(mb, "OnDisable");
                    mb.StopAllCoroutines();
                }
            foreach (Transform child in go.transform.Children)
                if (child.gameObject.m_ActiveSelf) Deactivate(child.gameObject);
        }

        internal static void ScheduleDestroy(Object obj, float t) => s_DestroyQueue.Add((obj, Time.time + t));

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Deactivate(go);
                DestroyTree(go);
                go.transform.m_Parent?.m_Children.Remove(go.transform);
                go.transform.m_Parent = null;
            }
            else if (obj is Component c)
            {
                // Destroying a Transform here destroys its whole game object; Unity refuses this,
                // logs an error and leaves the object in place.
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                if (c is MonoBehaviour mb && mb.m_Awoken)
                {
                    if (mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, "OnDisable");
                    Call(mb, "OnDestroy");
                    mb.StopAllCoroutines();
                }
                c.m_Destroyed = true;
                c.gameObject.m_Components.Remove(c);
            }
            else obj.m_Destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.Children) DestroyTree(child.gameObject);
            foreach (Component c in go.m_Components.ToList())
                if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed) { Call(mb, "OnDestroy"); mb.StopAllCoroutines(); }
            foreach (Component c in go.m_Components) c.m_Destroyed = true;
            go.m_Destroyed = true;
            s_Objects.Remove(go);
        }

        // ---------------------------------------------------------------- messages and coroutines

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (s_Methods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == 0);
            s_Methods[(type, name)] = m;
            return m;
        }

        internal static void Call(MonoBehaviour mb, string method)
        {
            MethodInfo m = FindMethod(mb.GetType(), method);
            if (m == null) return;
            try
            {
                // The return value is dropped, so a Start or other message written as an
                // IEnumerator does not run as a coroutine here, where Unity starts it as one.
                m.Invoke(mb, null);
            }
            catch (TargetInvocationException e) { Fail(e.InnerException ?? e); }
        }

        internal static void Fail(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        internal static void Advance(MonoBehaviour mb, Coroutine co)
        {
            try
            {
                if (co.m_Done || !co.m_Routine.MoveNext()) { co.m_Done = true; return; }
            }
            catch (Exception e) { co.m_Done = true; Fail(e); return; }
            co.m_YieldFrame = Time.frameCount;
            co.m_WakeTime = -1f;
            co.m_Waiting = null;
            switch (co.m_Routine.Current)
            {
                case WaitForSeconds w: co.m_WakeTime = Time.time + w.m_Seconds; break;
                case WaitForEndOfFrame _: co.m_EndOfFrame = true; break;
                case Coroutine other: co.m_Waiting = other; break;
                case IEnumerator nested: co.m_Waiting = mb.StartCoroutine(nested); break;
            }
        }

        internal static void Log(string text) => LogWritten?.Invoke(text);

        // ---------------------------------------------------------------- Instantiate

        internal static Object Clone(Object original)
        {
            if (original is GameObject go) return CloneGameObject(go);
            if (original is Component c)
            {
                GameObject clone = CloneGameObject(c.gameObject);
                return clone.m_Components[c.gameObject.m_Components.IndexOf(c)];
            }
            // Only game objects and components can be copied here, where Unity's Instantiate also
            // clones other objects such as scriptable objects and materials.
            throw new NotSupportedException("Instantiate of " + original.GetType().Name);
        }

        static GameObject CloneGameObject(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            GameObject root = CloneTree(original, null, map);
            foreach (var pair in map.ToList())
                if (pair.Value is Component c && !(c is Transform)) Remap(c, map);
            root.m_ActiveSelf = false;
            root.SetActive(original.m_ActiveSelf);
            return root;
        }

        static GameObject CloneTree(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(parent == null ? original.name + "(Clone)" : original.name);
            go.m_ActiveSelf = parent == null ? false : original.m_ActiveSelf;
            map[original] = go;
            var src = (RectTransform)original.transform;
            var dst = (RectTransform)go.transform;
            map[src] = dst;
            dst.localPosition = src.localPosition;
            dst.localEulerAngles = src.localEulerAngles;
            dst.localScale = src.localScale;
            dst.sizeDelta = src.sizeDelta;
            dst.anchorMin = src.anchorMin;
            dst.anchorMax = src.anchorMax;
            dst.pivot = src.pivot;
            if (parent != null) { dst.m_Parent = parent; parent.m_Children.Add(dst); }
            foreach (Component c in original.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component copy = c.CloneFor(go);
                go.m_Components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in original.transform.Children)
                CloneTree(child.gameObject, dst, map);
            return go;
        }

        static void Remap(Component c, Dictionary<Object, Object> map)
        {
            for (Type t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly && !(f.GetValue(c) is Events.UnityEventBase)) continue;
                    object v = f.GetValue(c);
                    switch (v)
                    {
                        case Object o when map.TryGetValue(o, out Object m): f.SetValue(c, m); break;
                        case Events.UnityEventBase ev: f.SetValue(c, ev.Copy()); break;
                        case Array a when typeof(Object).IsAssignableFrom(a.GetType().GetElementType()):
                            var copy = (Array)a.Clone();
                            for (int i = 0; i < copy.Length; i++)
                                if (copy.GetValue(i) is Object e && map.TryGetValue(e, out Object me)) copy.SetValue(me, i);
                            f.SetValue(c, copy);
                            break;
                    }
                }
        }
    }
}
