// Stand-in for the Unity engine's player loop: object registry, lifecycle messages, frames, coroutines, destroy, scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Runs a simulated world. Objects register as they are made, and Build holds back Awake and
    /// OnEnable until a whole tree exists. Step drives one frame: queued callbacks, then fixed
    /// steps with physics, then Start, Update, coroutines, LateUpdate, tweens and due delayed
    /// actions. EndOfFrame performs queued destroys and any requested scene switch. Reset empties
    /// everything but prefabs. Exceptions from script messages and callbacks are caught, logged and
    /// kept in errors.
    /// </summary>
    public static class Engine
    {
        static List<GameObject> objects = new List<GameObject>();
        static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<Object> destroyQueue = new List<Object>();
        static List<(float at, Action a)> delayed = new List<(float, Action)>();
        static List<Action> nextFrame = new List<Action>();
        static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static string pendingScene;
        static int building;
        public static int frameCount;
        public static string activeScene;
        // Errors the scripts raised (logged like the engine does, and kept for tests).
        public static List<string> errors = new List<string>();
        public static bool quitRequested;

        public static event Action TweenStep;
        public static event Action WorldReset;
        public static event Action FixedStepDone;

        public static void NextFrame(Action a) => nextFrame.Add(a);
        internal static void Delay(float t, Action a) => delayed.Add((Time.time + t, a));

        internal static IEnumerable<GameObject> AllObjects() => objects.Where(g => !g.destroyed && !g.InAsset).ToList();
        public static IEnumerable<GameObject> Roots() => AllObjects().Where(g => g.transform.parent == null);

        internal static void Register(GameObject g) => objects.Add(g);

        // Clears the whole world: objects, scenes' state, time and the plugins' static state.
        public static void Reset()
        {
            // Objects of the old world read as destroyed (fake null); registered prefabs stay.
            foreach (var g in objects.Where(g => !g.InAsset).ToList())
            {
                g.destroyed = true;
                foreach (var c in g.components) { c.destroyed = true; Physics.Remove(c); }
            }
            objects.RemoveAll(g => g.destroyed); behaviours.Clear(); destroyQueue.Clear(); delayed.Clear(); nextFrame.Clear();
            pendingScene = null; building = 0; frameCount = 0; errors.Clear(); quitRequested = false;
            Time.Reset();
            Physics.Reset();
            Screen.SetResolution(1080, 1920, true); // a new world is a new launch: the screen's own size
            WorldReset?.Invoke();
        }

        public static void RegisterScene(string name, Action builder) => scenes[name] = builder;
        internal static void RequestScene(string name) => pendingScene = name;

        // Builds objects without waking them, then wakes them all as a scene load does.
        public static void Build(Action builder)
        {
            int from = objects.Count;
            building++;
            try { builder(); }
            finally { building--; }
            if (building == 0) WakeFrom(from);
        }

        static void WakeFrom(int from)
        {
            foreach (var g in objects.Skip(from).ToList())
            {
                if (g.destroyed || !g.activeInHierarchy) continue;
                foreach (var mb in g.components.OfType<MonoBehaviour>().ToList())
                    Wake(mb);
            }
        }

        internal static void OnComponentAdded(Component c)
        {
            if (c is Collider col) Physics.colliders.Add(col);
            if (c is MonoBehaviour mb)
            {
                behaviours.Add(mb);
                if (building == 0 && c.gameObject.activeInHierarchy) Wake(mb);
            }
        }

        static void Wake(MonoBehaviour mb)
        {
            if (mb.destroyed) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
            if (mb.enabledField && !mb.enabledCalled && mb.gameObject.activeInHierarchy) CallEnable(mb);
        }

        internal static void CallEnable(MonoBehaviour mb)
        {
            mb.enabledCalled = true;
            Call(mb, "OnEnable");
        }

        internal static void CallDisable(MonoBehaviour mb)
        {
            if (!mb.enabledCalled) return;
            mb.enabledCalled = false;
            Call(mb, "OnDisable");
        }

        internal static void OnActiveChanged(GameObject g, bool now)
        {
            if (building > 0 || g.isAsset) return;
            var list = g.transform.Walk(true).SelectMany(t => t.gameObject.components.OfType<MonoBehaviour>()).ToList();
            foreach (var mb in list)
            {
                if (now) { if (mb.gameObject.activeInHierarchy) Wake(mb); }
                else
                {
                    if (mb.awoken && mb.enabledField) CallDisable(mb);
                    mb.StopAllCoroutines();
                }
            }
        }

        static Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo FindMethod(Type t, string name)
        {
            if (methodCache.TryGetValue((t, name), out var m)) return m;
            for (var ty = t; ty != null && m == null; ty = ty.BaseType)
                m = ty.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name);
            methodCache[(t, name)] = m;
            return m;
        }

        internal static object Call(MonoBehaviour mb, string method, params object[] args)
        {
            var m = FindMethod(mb.GetType(), method);
            if (m == null) return null;
            try { return m.Invoke(mb, m.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) { LogException(e.InnerException); }
            return null;
        }

        internal static void LogException(Exception e)
        {
            errors.Add(e.ToString());
            Debug.LogError(e.ToString());
        }

        // Sends a message to every live behaviour (OnApplicationQuit, OnApplicationFocus, OnApplicationPause).
        public static void Broadcast(string method, params object[] args)
        {
            foreach (var mb in behaviours.ToList())
                if (!mb.destroyed && mb.gameObject.activeInHierarchy) Call(mb, method, args);
        }

        // One frame of dt seconds: fixed steps, Start, Update, coroutines, tweens, end of frame.
        public static void Step(float dt)
        {
            frameCount++;
            var nf = nextFrame.ToList(); nextFrame.Clear();
            foreach (var a in nf) Try(a);

            Time.Advance(dt);
            while (Time.fixedTimeNext <= Time.time)
            {
                Time.BeginFixed();
                // Live() includes behaviours that have not started yet, so a newly woken behaviour
                // gets FixedUpdate before Start, unlike Unity, which calls Start before the first
                // FixedUpdate.
                foreach (var mb in Live()) Call(mb, "FixedUpdate");
                Physics.Step();
                FixedStepDone?.Invoke();
                ResumeCoroutines(co => co.waitFor is WaitForFixedUpdate);
                Time.EndFixed();
            }

            foreach (var mb in Live())
                if (!mb.started)
                {
                    mb.started = true;
                    var r = Call(mb, "Start");
                    if (r is IEnumerator e) mb.StartCoroutine(e);
                }
            foreach (var mb in Live()) if (mb.started) Call(mb, "Update");
            // A yielded YieldInstruction other than WaitForSeconds, WaitForFixedUpdate or a
            // Coroutine matches no test here and stays suspended for good, whereas Unity resumes,
            // for example, WaitForEndOfFrame at the end of the frame.
            ResumeCoroutines(co => co.waitFor == null ? co.resumeFrame <= frameCount : co.waitFor is WaitForSeconds ? Time.time >= co.resumeTime : co.waitFor is Coroutine c ? c.done : false);
            foreach (var mb in Live()) if (mb.started) Call(mb, "LateUpdate");
            try { TweenStep?.Invoke(); } catch (Exception e) { LogException(e); }

            foreach (var d in delayed.Where(d => d.at <= Time.time).ToList())
            {
                delayed.Remove(d);
                Try(d.a);
            }

            EndOfFrame();
        }

        static void Try(Action a)
        {
            try { a(); } catch (Exception e) { LogException(e); }
        }

        public static void EndOfFrame()
        {
            while (destroyQueue.Count > 0)
            {
                var q = destroyQueue.ToList(); destroyQueue.Clear();
                foreach (var o in q) DestroyNow(o);
            }
            if (pendingScene != null)
            {
                var s = pendingScene; pendingScene = null;
                foreach (var g in Roots().Where(g => !g.dontDestroy).ToList()) DestroyNow(g);
                activeScene = s;
                if (scenes.TryGetValue(s, out var b)) Build(b);
                else Debug.LogError($"Scene '{s}' couldn't be loaded");
            }
        }

        static IEnumerable<MonoBehaviour> Live() =>
            behaviours.Where(mb => !mb.destroyed && mb.awoken && mb.enabledField && mb.gameObject.activeInHierarchy).ToList();

        static void ResumeCoroutines(Func<Coroutine, bool> ready)
        {
            foreach (var mb in behaviours.Where(b => b.coroutines.Count > 0).ToList())
                foreach (var co in mb.coroutines.ToList())
                    if (!co.done && !co.justStarted && ready(co)) Advance(co);
            foreach (var mb in behaviours) foreach (var co in mb.coroutines) co.justStarted = false;
        }

        internal static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                if (co.stack.Count == 0) { Finish(co); return; }
                var top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { LogException(e); Finish(co); return; }
                if (co.done) return;
                if (!moved) { co.stack.Pop(); continue; }
                var cur = top.Current;
                if (cur is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.waitFor = cur is YieldInstruction y ? y : null;
                co.resumeFrame = frameCount + 1;
                if (cur is WaitForSeconds w) co.resumeTime = Time.time + w.seconds;
                co.justStarted = true;
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            co.owner.coroutines.Remove(co);
        }

        internal static void DestroyNow(Object o)
        {
            if (ReferenceEquals(o, null) || o.destroyed) return;
            if (o is GameObject g)
            {
                var all = g.transform.Walk(true).ToList();
                if (g.activeInHierarchy)
                    foreach (var mb in all.SelectMany(t => t.gameObject.components.OfType<MonoBehaviour>()).ToList())
                        if (mb.awoken && mb.enabledField) CallDisable(mb);
                foreach (var t in all)
                    foreach (var c in t.gameObject.components.ToList())
                    {
                        if (c is MonoBehaviour mb)
                        {
                            if (mb.awoken) Call(mb, "OnDestroy");
                            mb.StopAllCoroutines();
                            behaviours.Remove(mb);
                        }
                        c.destroyed = true;
                        Physics.Remove(c);
                    }
                foreach (var t in all) { t.gameObject.destroyed = true; objects.Remove(t.gameObject); }
                if (g.transform.parent != null) g.transform.parent.children.Remove(g.transform);
            }
            else if (o is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.awoken && mb.enabledField && mb.gameObject.activeInHierarchy) CallDisable(mb);
                    if (mb.awoken) Call(mb, "OnDestroy");
                    mb.StopAllCoroutines();
                    behaviours.Remove(mb);
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                Physics.Remove(c);
            }
            else o.destroyed = true;
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime => inFixed ? fixedDeltaTime : frameDelta;
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedDeltaTime = 0.02f;
        public static float timeScale = 1f;
        public static float realtimeSinceStartup { get; private set; }
        public static float fixedTime { get; private set; }
        public static int frameCount => Engine.frameCount;
        static float frameDelta;
        static bool inFixed;
        static float savedTime;
        internal static float fixedTimeNext => fixedTime + fixedDeltaTime;

        internal static void Reset() { time = 0; frameDelta = 0; unscaledDeltaTime = 0; timeScale = 1; realtimeSinceStartup = 0; fixedTime = 0; inFixed = false; }
        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            // dt is used whole, with no cap, unlike Unity, which limits deltaTime by
            // Time.maximumDeltaTime.
            frameDelta = dt * timeScale;
            time += frameDelta;
            // This grows only by the simulated dt, not by wall-clock time as in Unity.
            realtimeSinceStartup += dt;
        }
        internal static void BeginFixed() { fixedTime += fixedDeltaTime; inFixed = true; savedTime = time; time = fixedTime; }
        internal static void EndFixed() { inFixed = false; time = savedTime; }
    }
}
