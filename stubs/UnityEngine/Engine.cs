// Stand-in for Unity's player loop: lifecycle messages, frame order, coroutines, SendMessage,
// destruction and scene loading, plus Time, Application and Debug.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }
    public enum ThreadPriority { Low, BelowNormal, Normal, High }

    static class Engine
    {
        internal const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        internal static int sAssetDepth, sDeferDepth;
        static List<GameObject> sObjects = new List<GameObject>();
        static List<Object> sDeferred = new List<Object>();
        static List<Behaviour> sStartQueue = new List<Behaviour>();
        static List<Coroutine> sCoroutines = new List<Coroutine>();
        static List<Object> sDestroyQueue = new List<Object>();
        static List<(string scene, bool additive)> sLoadQueue = new List<(string, bool)>();
        internal static Dictionary<string, Action> sScenes = new Dictionary<string, Action>();
        static Dictionary<(Type, string), MethodInfo[]> sMethods = new Dictionary<(Type, string), MethodInfo[]>();

        internal static void Reset()
        {
            foreach (var go in sObjects.ToList()) DestroyNow(go);
            sObjects.Clear(); sDeferred.Clear(); sStartQueue.Clear(); sCoroutines.Clear();
            sDestroyQueue.Clear(); sLoadQueue.Clear(); sScenes.Clear();
            sAssetDepth = sDeferDepth = 0;
        }

        internal static void Register(GameObject go) { if (!go.mIsAsset) sObjects.Add(go); }
        internal static IEnumerable<GameObject> SceneObjects() { return sObjects.Where(g => !g.mDestroyed).ToList(); }

        static bool IsLive(Behaviour b)
        {
            return !b.mDestroyed && !b.mIsAsset && b.enabled && b.gameObject.activeInHierarchy;
        }

        // Brings a component's Awake/OnEnable/OnDisable state in line with its object and flag.
        internal static void Sync(Component c)
        {
            if (!(c is Behaviour b) || c.mIsAsset) return;
            if (sDeferDepth > 0) { if (!sDeferred.Contains(c)) sDeferred.Add(c); return; }
            if (!b.mAwoken && !b.mDestroyed && b.gameObject.activeInHierarchy)
            {
                b.mAwoken = true;
                Call(b, "Awake");
            }
            bool live = IsLive(b) && b.mAwoken;
            if (live && !b.mEnableSent)
            {
                b.mEnableSent = true;
                Call(b, "OnEnable");
                if (!b.mStarted && !sStartQueue.Contains(b)) sStartQueue.Add(b);
            }
            else if (!live && b.mEnableSent)
            {
                b.mEnableSent = false;
                Call(b, "OnDisable");
            }
        }

        internal static void SyncTree(GameObject go)
        {
            foreach (Transform t in go.transform.Descendants())
                foreach (var c in t.gameObject.mComponents.ToList()) Sync(c);
        }

        // A scriptable object asset gets OnEnable once its fields are set.
        internal static void Enable(ScriptableObject so)
        {
            if (so == null) return;
            if (sDeferDepth > 0 || sAssetDepth > 0) sDeferred.Add(so);
            else Call(so, "OnEnable");
        }

        internal static void FlushDeferred()
        {
            if (sDeferDepth > 0 || sAssetDepth > 0) return;
            var pending = sDeferred.ToList();
            sDeferred.Clear();
            foreach (var o in pending)
                if (o is ScriptableObject so) Call(so, "OnEnable");
                else Sync((Component)o);
        }

        internal static void Build(Action build, bool asAssets)
        {
            if (asAssets) sAssetDepth++; else sDeferDepth++;
            try { build(); }
            finally { if (asAssets) sAssetDepth--; else sDeferDepth--; }
            FlushDeferred();
        }

        static MethodInfo[] Methods(Type t, string name)
        {
            if (!sMethods.TryGetValue((t, name), out var found))
            {
                var list = new List<MethodInfo>();
                for (Type s = t; s != null && s != typeof(Object); s = s.BaseType)
                    list.AddRange(s.GetMethods(AnyInstance | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod
                            && !list.Any(o => o.GetBaseDefinition() == m.GetBaseDefinition())));
                sMethods[(t, name)] = found = list.ToArray();
            }
            return found;
        }

        internal static bool Call(Object o, string name, object arg = null, bool withArg = false)
        {
            var methods = Methods(o.GetType(), name);
            if (methods.Length == 0) return false;
            var m = methods.FirstOrDefault(x => x.GetParameters().Length == (withArg ? 1 : 0)) ?? methods[0];
            object[] args = m.GetParameters().Length == 1 ? new[] { withArg ? arg : null } : null;
            try
            {
                object result = m.Invoke(o, args);
                if (result is IEnumerator routine && o is MonoBehaviour mb) StartCoroutine(mb, routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return true;
        }

        internal static bool Send(GameObject go, string name, object value, SendMessageOptions options)
        {
            bool found = false;
            foreach (var c in go.mComponents.ToList())
                if (c is Behaviour && !c.mDestroyed) found |= Call(c, name, value, value != null);
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
            return found;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { mOwner = owner, mRoutine = routine };
            sCoroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var co in sCoroutines.Where(c => c.mOwner == owner)) co.mDone = true;
        }

        static void Step(Coroutine co)
        {
            co.mSteppedFrame = Time.frameCount;
            bool more;
            try { more = co.mRoutine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more) { co.mDone = true; return; }
            co.mWait = co.mRoutine.Current;
            if (co.mWait is WaitForSeconds w) co.mResumeAt = Time.time + w.mSeconds;
        }

        static bool Ready(Coroutine co)
        {
            switch (co.mWait)
            {
                case WaitForSeconds _: return Time.time >= co.mResumeAt;
                case Coroutine other: return other.mDone;
                case WWW www: return www.isDone;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        static void RunCoroutines()
        {
            foreach (var co in sCoroutines.ToList())
            {
                if (co.mDone) continue;
                if (co.mOwner.mDestroyed || !co.mOwner.gameObject.activeInHierarchy) { co.mDone = true; continue; }
                if (co.mSteppedFrame != Time.frameCount && Ready(co)) Step(co);
            }
            sCoroutines.RemoveAll(c => c.mDone);
        }

        static void RunStarts()
        {
            foreach (var b in sStartQueue.ToList())
            {
                if (b.mDestroyed) { sStartQueue.Remove(b); continue; }
                if (!IsLive(b)) continue;
                sStartQueue.Remove(b);
                b.mStarted = true;
                Call(b, "Start");
            }
        }

        static void Broadcast(string message)
        {
            var live = sObjects.Where(g => !g.mDestroyed && g.activeInHierarchy).SelectMany(g => g.mComponents)
                .OfType<Behaviour>().Where(b => b.mStarted).ToList();
            foreach (var b in live)
                if (IsLive(b)) Call(b, message);
        }

        internal static void Frame(float seconds)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = seconds;
            Time.realtimeSinceStartup += seconds;
            float delta = seconds * Time.timeScale;
            RunStarts();

            Physics.sGround = null;
            Time.sFixedAccumulator += delta;
            // Unity caps the fixed steps a frame may run through Time.maximumDeltaTime, but this
            // loop runs as many as the accumulated time allows; Time.time also keeps the previous
            // frame's value during these steps, where Unity returns the fixed time inside
            // FixedUpdate.
            while (Time.sFixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0)
            {
                Time.sFixedAccumulator -= Time.fixedDeltaTime;
                Time.sInFixedStep = true;
                Broadcast("FixedUpdate");
                Physics.Step();
                Time.sInFixedStep = false;
            }

            Time.sDeltaTime = delta;
            Time.time += delta;
            Broadcast("Update");
            RunCoroutines();
            Broadcast("LateUpdate");
            GUI.BeginPass();
            // OnGUI runs once per frame here, before OnPostRender; Unity calls OnGUI one or more
            // times per frame for its layout, repaint and input events, and only after rendering.
            Broadcast("OnGUI");
            GUI.EndPass();
            foreach (Camera cam in Object.FindObjectsOfType(typeof(Camera)))
                if (cam.enabled) Send(cam.gameObject, "OnPostRender", null, SendMessageOptions.DontRequireReceiver);
            Input.EndFrame();

            while (sDestroyQueue.Count > 0)
            {
                var destroys = sDestroyQueue.ToList();
                sDestroyQueue.Clear();
                foreach (var o in destroys) DestroyNow(o);
            }
            var loads = sLoadQueue.ToList();
            sLoadQueue.Clear();
            foreach (var load in loads) LoadNow(load.scene, load.additive);
        }

        internal static void Destroy(Object o) { if (!sDestroyQueue.Contains(o)) sDestroyQueue.Add(o); }

        static void DestroyNow(Object o)
        {
            if (o.mDestroyed) return;
            if (o is GameObject go)
            {
                foreach (Transform t in go.transform.Descendants().Reverse())
                {
                    foreach (var c in t.gameObject.mComponents.ToList()) if (!(c is Transform)) DestroyNow(c);
                    t.gameObject.mDestroyed = t.mDestroyed = true;
                }
                go.transform.parent?.mChildren.Remove(go.transform);
                sObjects.RemoveAll(g => g.mDestroyed);
            }
            else if (o is Component c)
            {
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                if (c is Behaviour b)
                {
                    if (b.mEnableSent) { b.mEnableSent = false; Call(b, "OnDisable"); }
                    if (b.mAwoken) Call(b, "OnDestroy");
                }
                c.mDestroyed = true;
                c.gameObject.mComponents.Remove(c);
            }
            else o.mDestroyed = true;
        }

        internal static AsyncOperation QueueLoad(string scene, bool additive)
        {
            sLoadQueue.Add((scene, additive));
            return new AsyncOperation { mDoneFrame = Time.frameCount + 1 };
        }

        static void LoadNow(string scene, bool additive)
        {
            if (!sScenes.TryGetValue(scene, out var build))
            {
                Debug.LogError("Level '" + scene + "' (-1) couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            if (!additive)
                foreach (var go in sObjects.Where(g => g.transform.parent == null && !g.mKeep && !g.mDestroyed).ToList())
                    DestroyNow(go);
            Application.loadedLevelName = additive ? Application.loadedLevelName : scene;
            Build(build, false);
        }
    }

    public static class Time
    {
        internal static float sDeltaTime, sFixedAccumulator;
        internal static bool sInFixedStep;
        public static float time;
        public static float timeScale = 1;
        public static float fixedDeltaTime = 0.02f;
        public static float realtimeSinceStartup;
        public static float unscaledDeltaTime;
        public static int frameCount;
        public static float deltaTime { get { return sInFixedStep ? fixedDeltaTime : sDeltaTime; } }

        internal static void Reset()
        {
            time = realtimeSinceStartup = unscaledDeltaTime = sDeltaTime = sFixedAccumulator = 0;
            timeScale = 1; fixedDeltaTime = 0.02f; frameCount = 0;
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        static LogCallback sLogCallback;

        public static bool isEditor { get; set; }
        /// <summary>
        /// Fixed at true here; in Unity it is false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        public static string dataPath { get; set; } = "Assets";
        public static string loadedLevelName { get; internal set; } = "";
        public static bool runInBackground;
        public static ThreadPriority backgroundLoadingPriority = ThreadPriority.Normal;

        public static void LoadLevel(string name) { Engine.QueueLoad(name, false); }
        public static AsyncOperation LoadLevelAsync(string name) { return Engine.QueueLoad(name, false); }
        public static void LoadLevelAdditive(string name) { Engine.QueueLoad(name, true); }
        public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Engine.QueueLoad(name, true); }

        public static void ExternalCall(string functionName, params object[] args) { Host.Page?.Invoke(functionName, args); }
        /// <summary>
        /// Only logs the URL here; Unity opens it in a browser.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
        public static void RegisterLogCallback(LogCallback handler) { sLogCallback = handler; }

        internal static void Reset() { sLogCallback = null; isEditor = false; runInBackground = false; backgroundLoadingPriority = ThreadPriority.Normal; }

        internal static void Log(string message, string stackTrace, LogType type)
        {
            Host.Log?.Invoke(message, type);
            sLogCallback?.Invoke(message, stackTrace, type);
        }
    }

    public static class Debug
    {
        /// <summary>
        /// The stack trace handed to a registered log callback is always empty for these three
        /// calls here, while Unity can pass one.
        /// </summary>
        public static void Log(object message) { Application.Log(message + "", "", LogType.Log); }
        public static void LogWarning(object message) { Application.Log(message + "", "", LogType.Warning); }
        public static void LogError(object message) { Application.Log(message + "", "", LogType.Error); }
        public static void LogException(Exception e) { Application.Log(e.GetType().Name + ": " + e.Message, e.StackTrace, LogType.Exception); }
    }
}
