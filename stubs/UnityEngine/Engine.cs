// Stand-in for the engine's player loop (not a UnityEngine type): the host class that runs the game's scripts.
// Engine.Reset()       destroys every object and prefab (OnDisable/OnDestroy run); clears coroutines, invokes, Assets, Log, in-memory
//                      PlayerPrefs (not the file), Input, GUI input, Screen, the level; Time to 0, FrameTime, Random.seed = 0, the Quit flag.
// Engine.Frame()       one frame: Start of new scripts, FixedUpdate steps (Rigidbody moves), Update, Invoke, coroutines, LateUpdate,
//                      OnGUI (once), destructions, a LoadLevel asked for by a script; Time advances FrameTime * Time.timeScale.
// Engine.Run(n)        frames until Application.Quit() (sends OnApplicationQuit, sets Engine.Quit) or n; returns the frames run.
// Engine.FrameTime     seconds per frame (1/30).   Input.Simulated* and GUI.Simulated* are the host's input.
// Engine.Log           everything logged: Debug.Log text as is, "Warning: ", "Error: ", "Exception: Type: message" (also to the console).
// Engine.CreatePrefab(name) + Engine.Assets[path]: objects outside the scene to Instantiate from, answered by Resources.Load(path).
// Messages are found by reflection (any visibility, cached per type); an exception in one is logged and the frame goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

#pragma warning disable SYSLIB0050 // the engine's own serialization rules are read from these flags

namespace UnityEngine
{
    public static class Engine
    {
        private static readonly List<GameObject> gameObjects = new List<GameObject>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        private static readonly List<Object> pendingDestroys = new List<Object>();
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> messageCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        private static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();
        private static float fixedAccumulator;
        private static bool inFrame;
        private static Action pendingLevelLoad;

        /// <summary>Seconds a frame lasts (before Time.timeScale).</summary>
        public static float FrameTime = 1f / 30f;

        /// <summary>Everything logged through Debug.Log*, and exceptions thrown by messages.</summary>
        public static readonly List<string> Log = new List<string>();

        /// <summary>Assets a host supplies by Resources path (e.g. prefabs made with CreatePrefab); Resources.Load looks here before the Resources folder.</summary>
        public static readonly Dictionary<string, Object> Assets = new Dictionary<string, Object>();

        /// <summary>Set by Application.Quit().</summary>
        public static bool Quit;

        #region Host API

        public static void Reset()
        {
            // OnDestroy handlers may make new objects (singletons); those go too, the last ones without messages.
            for (int pass = 0; pass < 3 && gameObjects.Count > 0; pass++)
                foreach (GameObject go in gameObjects.Where(g => g.transform.parent == null).ToList())
                    DestroyNow(go);
            foreach (GameObject go in gameObjects)
            {
                go.isDestroyed = true;
                foreach (Component c in go.components) c.isDestroyed = true;
            }
            gameObjects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            pendingDestroys.Clear();
            pendingLevelLoad = null;
            Assets.Clear();
            fixedAccumulator = 0f;
            FrameTime = 1f / 30f;
            Log.Clear();
            Quit = false;
            Time.Reset();
            Random.seed = 0;
            PlayerPrefs.ClearMemory();
            Input.Reset();
            GUI.EndFrame();
            TouchScreenKeyboard.Reset();
            Screen.Reset();
            Application.Reset();
        }

        public static void Frame()
        {
            float dt = FrameTime * Time.timeScale;
            float frameStart = Time.time, frameEnd = frameStart + dt;
            Time.frameCount++;
            Time.time = frameEnd;
            Time.deltaTime = dt;
            inFrame = true;
            try { RunFrame(frameEnd, dt); }
            finally { inFrame = false; }
        }

        private static void RunFrame(float frameEnd, float dt)
        {
            RunStarts();

            fixedAccumulator += dt;
            // This loop has no cap like Unity's Time.maximumDeltaTime, so a long frame (a large
            // FrameTime or timeScale) runs every fixed step it covers; for example, 1/30 s of
            // frame time with a 0.02 s fixed step runs one or two steps, alternating as the
            // remainder carries over in fixedAccumulator.
            while (fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.fixedTime += Time.fixedDeltaTime;
                Time.time = Time.fixedTime;
                Time.deltaTime = Time.fixedDeltaTime;
                ForEachRunning(mb => CallMessage(mb, "FixedUpdate"));
                foreach (GameObject go in AllGameObjects())
                    if (go.activeInHierarchy)
                        foreach (Rigidbody body in go.GetComponents<Rigidbody>()) body.Step(Time.fixedDeltaTime);
            }

            Time.time = frameEnd;
            Time.deltaTime = dt;

            ForEachRunning(mb => CallMessage(mb, "Update"));
            RunInvokes();
            ResumeCoroutines(IsReadyInUpdate);
            ForEachRunning(mb => CallMessage(mb, "LateUpdate"));
            // OnGUI runs once per frame here, after LateUpdate. Unity calls it several times a
            // frame, at least once for layout and once for repaint, plus once for each input
            // event.
            ForEachRunning(mb => CallMessage(mb, "OnGUI"));
            RunDestroys();
            Action load = pendingLevelLoad;
            pendingLevelLoad = null;
            load?.Invoke();
            Input.EndFrame();
            GUI.EndFrame();
        }

        /// <summary>Sends a message to every script of the active objects.</summary>
        internal static void Broadcast(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToList())
                if (!mb.isDestroyed && mb.gameObject.activeInHierarchy && !IsPrefab(mb.gameObject)) CallMessage(mb, message);
        }

        public static int Run(int maxFrames)
        {
            int frames = 0;
            while (frames < maxFrames && !Quit)
            {
                Frame();
                frames++;
            }
            return frames;
        }

        #endregion

        /// <summary>Runs a level load now, or at the end of the frame when called from a script (as the engine does).</summary>
        internal static void LoadLevel(Action load)
        {
            if (inFrame) pendingLevelLoad = load;
            else load();
        }

        #region Registry

        internal static void Register(GameObject go) => gameObjects.Add(go);

        /// <summary>The objects of the scene (not destroyed, not part of a prefab).</summary>
        internal static IEnumerable<GameObject> AllGameObjects() => gameObjects.Where(g => !g.isDestroyed && !IsPrefab(g)).ToList();

        internal static bool IsPrefab(GameObject go) => go.transform.root.gameObject.isPrefab;

        /// <summary>
        /// Makes an empty prefab: an object outside the scene (not found, no messages, kept by LoadLevel) whose children and
        /// components get no Awake; Instantiate makes live copies. Put it in Engine.Assets to have Resources.Load answer it.
        /// </summary>
        public static GameObject CreatePrefab(string name) => new GameObject(name) { isPrefab = true };

        internal static IEnumerable<Transform> Descendants(Transform t, bool includeInactive)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy) yield break;
            yield return t;
            foreach (Transform child in t.children.ToList())
                foreach (Transform d in Descendants(child, includeInactive))
                    yield return d;
        }

        internal static Type FindType(string name)
        {
            if (typeCache.TryGetValue(name, out Type cached)) return cached;
            Type found = null;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = a.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                found = types.FirstOrDefault(t => (t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t));
                if (found != null) break;
            }
            if (found != null) typeCache[name] = found;
            return found;
        }

        internal static bool IsOfTypeName(Type t, string name)
        {
            for (; t != null; t = t.BaseType)
                if (t.Name == name || t.FullName == name) return true;
            return false;
        }

        internal static Component CreateComponent(Type type)
        {
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
                throw new ArgumentException("AddComponent: '" + type.Name + "' is not a component type that can be added.");
            try { return (Component)Activator.CreateInstance(type, true); }
            catch (MissingMethodException) { return (Component)RuntimeHelpers.GetUninitializedObject(type); }
            catch (TargetInvocationException e) { LogException(e.InnerException); return (Component)RuntimeHelpers.GetUninitializedObject(type); }
        }

        #endregion

        #region Lifecycle

        /// <summary>A component was added to an object: Awake and OnEnable run now if the object is active.</summary>
        internal static void ComponentAdded(Component c)
        {
            Track(c);
            if (c.gameObject.activeInHierarchy && !IsPrefab(c.gameObject)) AwakeAndEnable(c);
        }

        internal static void Track(Component c)
        {
            if (c is MonoBehaviour mb) behaviours.Add(mb);
        }

        /// <summary>Awake and OnEnable for every component of the active part of a new hierarchy.</summary>
        internal static void AwakeTree(GameObject root)
        {
            foreach (Transform t in Descendants(root.transform, false).ToList())
                foreach (Component c in t.gameObject.components.ToList())
                    if (t.gameObject.activeInHierarchy) AwakeAndEnable(c);
        }

        private static void AwakeAndEnable(Component c)
        {
            if (c.isDestroyed) return;
            if (!c.awakened)
            {
                c.awakened = true;
                if (c is MonoBehaviour mb0) CallMessage(mb0, "Awake");
            }
            if (c is MonoBehaviour mb && mb.enabledFlag && !mb.enableCalled && !mb.isDestroyed && mb.gameObject.activeInHierarchy)
            {
                mb.enableCalled = true;
                CallMessage(mb, "OnEnable");
            }
        }

        private static void Disable(Component c)
        {
            if (c is MonoBehaviour mb && mb.enableCalled)
            {
                mb.enableCalled = false;
                CallMessage(mb, "OnDisable");
            }
        }

        /// <summary>Runs a change of activity (SetActive, reparenting) and sends Awake/OnEnable/OnDisable where it changed.</summary>
        internal static void ChangeActivity(GameObject root, Action change)
        {
            List<Transform> before = Descendants(root.transform, true).ToList();
            Dictionary<GameObject, bool> was = before.ToDictionary(t => t.gameObject, t => t.gameObject.activeInHierarchy);
            change();
            if (!gameObjects.Contains(root) || IsPrefab(root)) return;
            foreach (Transform t in before)
            {
                GameObject go = t.gameObject;
                bool now = go.activeInHierarchy;
                if (now == was[go]) continue;
                foreach (Component c in go.components.ToList())
                {
                    if (now) AwakeAndEnable(c);
                    else
                    {
                        Disable(c);
                        if (c is MonoBehaviour mb) StopCoroutines(mb, x => true);
                    }
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.gameObject == null || !b.gameObject.activeInHierarchy || !b.awakened) return;
            if (b.enabledFlag) AwakeAndEnable(b);
            else Disable(b);
        }

        private static void RunStarts()
        {
            foreach (MonoBehaviour mb in behaviours.ToList())
            {
                if (mb.started || !IsRunning(mb)) continue;
                mb.started = true;
                CallMessage(mb, "Start");
            }
        }

        private static bool IsRunning(MonoBehaviour mb) =>
            !mb.isDestroyed && mb.enabledFlag && mb.awakened && mb.gameObject != null && mb.gameObject.activeInHierarchy && !IsPrefab(mb.gameObject);

        private static void ForEachRunning(Action<MonoBehaviour> action)
        {
            foreach (MonoBehaviour mb in behaviours.ToList())
            {
                if (!IsRunning(mb)) continue;
                if (!mb.started)
                {
                    mb.started = true;
                    CallMessage(mb, "Start");
                    if (!IsRunning(mb)) continue;
                }
                action(mb);
            }
        }

        #endregion

        #region Destruction

        internal static void ScheduleDestroy(Object obj)
        {
            // Destroying a Transform is silently ignored here, while Unity logs an error for it.
            if (ReferenceEquals(obj, null) || obj.isDestroyed || obj is Transform) return;
            pendingDestroys.Add(obj);
        }

        private static void RunDestroys()
        {
            foreach (Object obj in pendingDestroys.ToList())
            {
                pendingDestroys.Remove(obj);
                DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.isDestroyed) return;
            if (obj is GameObject go)
            {
                List<Transform> all = Descendants(go.transform, true).ToList();
                foreach (Transform t in all)
                    foreach (Component c in t.gameObject.components.ToList())
                        if (t.gameObject.activeInHierarchy) Disable(c);
                foreach (Transform t in all)
                    foreach (Component c in t.gameObject.components.ToList())
                        DestroyComponent(c);
                go.transform.DetachFromParent();
                foreach (Transform t in all)
                {
                    t.gameObject.isDestroyed = true;
                    gameObjects.Remove(t.gameObject);
                }
            }
            else if (obj is Component c)
            {
                // A Transform passed straight to DestroyNow is skipped without a message, unlike
                // Unity, which reports an error when asked to destroy a Transform.
                if (c is Transform) return;
                if (c.gameObject != null && c.gameObject.activeInHierarchy) Disable(c);
                DestroyComponent(c);
                c.gameObject?.components.Remove(c);
            }
            else obj.isDestroyed = true;
        }

        private static void DestroyComponent(Component c)
        {
            if (c.isDestroyed) return;
            if (c is MonoBehaviour mb)
            {
                if (mb.awakened) CallMessage(mb, "OnDestroy");
                StopCoroutines(mb, x => true);
                invokes.RemoveAll(i => i.Owner == (object)mb);
                behaviours.Remove(mb);
            }
            c.isDestroyed = true;
        }

        #endregion

        #region Messages

        /// <summary>The method a message calls (any visibility, most derived first); engine messages take no parameter.</summary>
        private static MethodInfo FindMessage(Type type, string name, bool allowArg)
        {
            if (!messageCache.TryGetValue(type, out var methods))
                messageCache[type] = methods = new Dictionary<string, MethodInfo>();
            string key = allowArg ? name + "/1" : name;
            if (methods.TryGetValue(key, out MethodInfo m)) return m;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
            {
                MethodInfo[] candidates = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= (allowArg ? 1 : 0) && !x.IsGenericMethodDefinition).ToArray();
                m = candidates.FirstOrDefault(x => x.GetParameters().Length == 0) ?? candidates.FirstOrDefault();
            }
            methods[key] = m;
            return m;
        }

        /// <summary>Calls a message on one behaviour if it has it; a returned IEnumerator runs as a coroutine.</summary>
        internal static bool CallMessage(MonoBehaviour mb, string name, bool allowArg = false)
        {
            MethodInfo m = FindMessage(mb.GetType(), name, allowArg);
            if (m == null) return false;
            object result = Invoke(mb, m, null);
            if (result is IEnumerator e && !mb.isDestroyed && mb.gameObject.activeInHierarchy) StartCoroutine(mb, e);
            return true;
        }

        private static object Invoke(MonoBehaviour mb, MethodInfo m, object arg)
        {
            ParameterInfo[] ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
            try { return m.Invoke(mb, args); }
            catch (TargetInvocationException e) { LogException(e.InnerException); }
            catch (ArgumentException e) { LogException(e); }
            return null;
        }

        internal static bool SendMessageTo(GameObject go, string name)
        {
            bool received = false;
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
                if (!mb.isDestroyed) received |= CallMessage(mb, name, true);
            return received;
        }

        internal static IEnumerator CallForCoroutine(MonoBehaviour mb, string name, object value)
        {
            MethodInfo m = FindMessage(mb.GetType(), name, true);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + name + "' couldn't be started!");
                return null;
            }
            return Invoke(mb, m, value) as IEnumerator;
        }

        internal static void LogException(Exception e) => Debug.LogException(e);

        #endregion

        #region Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (owner.gameObject == null || !owner.gameObject.activeInHierarchy || owner.isDestroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        /// <summary>Advances a coroutine up to its next wait.</summary>
        private static void Step(Coroutine c)
        {
            c.stepFrame = Time.frameCount;
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    LogException(e);
                    Finish(c);
                    return;
                }
                if (c.done) return;
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) Finish(c);
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.waitFor = y;
                if (y is WaitForSeconds w) c.resumeTime = Time.time + w.seconds;
                return;
            }
        }

        private static void Finish(Coroutine c)
        {
            c.done = true;
            coroutines.Remove(c);
        }

        private static bool IsReadyInUpdate(Coroutine c)
        {
            switch (c.waitFor)
            {
                case WaitForSeconds _: return Time.time >= c.resumeTime && c.stepFrame < Time.frameCount;
                case Coroutine other: return other.done;
                case WWW www: return www.isDone;
                // Every other yielded value resumes in the next frame's pass after Update, once
                // stepFrame is older than the current frame. That includes null, WaitForEndOfFrame
                // and WaitForFixedUpdate. Unity instead resumes WaitForEndOfFrame at the end of
                // the same frame and WaitForFixedUpdate right after the next FixedUpdate.
                default: return c.stepFrame < Time.frameCount;
            }
        }

        private static void ResumeCoroutines(Func<Coroutine, bool> ready)
        {
            bool progressed = true;
            var resumed = new HashSet<Coroutine>();
            while (progressed)
            {
                progressed = false;
                foreach (Coroutine c in coroutines.ToList())
                {
                    if (c.done || resumed.Contains(c) || !ready(c)) continue;
                    if (c.owner.isDestroyed || !c.owner.gameObject.activeInHierarchy) { Finish(c); continue; }
                    resumed.Add(c);
                    Step(c);
                    progressed = true;
                }
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in coroutines.Where(c => c.owner == (object)owner && which(c)).ToList())
                Finish(c);
        }

        #endregion

        #region Invoke

        private sealed class InvokeEntry
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Time;
            public float Rate;
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float rate) =>
            invokes.Add(new InvokeEntry { Owner = owner, Method = method, Time = Time.time + delay, Rate = rate });

        private static void RunInvokes()
        {
            foreach (InvokeEntry i in invokes.ToList())
            {
                if (i.Time > Time.time || !invokes.Contains(i)) continue;
                if (i.Owner.isDestroyed) { invokes.Remove(i); continue; }
                if (i.Rate >= 0f && Time.timeScale > 0f) i.Time += Math.Max(i.Rate, 1e-4f);
                else invokes.Remove(i);
                if (!CallMessage(i.Owner, i.Method))
                    Debug.LogError("Trying to Invoke method: " + i.Owner.GetType().Name + "." + i.Method + " couldn't be called.");
            }
        }

        #endregion
    }

    /// <summary>Instantiate: copies a hierarchy with its components, remapping references inside the copy.</summary>
    internal static class Cloner
    {
        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (ReferenceEquals(original, null) || original.isDestroyed)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) return original.CloneAsset();

            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CopyTree(source, null, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            copy.transform.localPosition = position ?? source.transform.position;
            copy.transform.localRotation = rotation ?? source.transform.rotation;
            copy.transform.localScale = source.transform.localScale;
            Engine.AwakeTree(copy);
            return map[original];
        }

        private static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, false)
            {
                layer = source.layer,
                tag = source.tag,
                activeSelfFlag = source.activeSelfFlag
            };
            map[source] = copy;
            map[source.transform] = copy.transform;
            if (parent != null)
            {
                copy.transform.AttachTo(parent);
                copy.transform.localPositionValue = source.transform.localPositionValue;
                copy.transform.localRotationValue = source.transform.localRotationValue;
                copy.transform.localScaleValue = source.transform.localScaleValue;
            }
            Engine.Register(copy);
            foreach (Component c in source.components)
            {
                if (c is Transform || c.isDestroyed) continue;
                Component cc = Engine.CreateComponent(c.GetType());
                copy.Attach(cc);
                Engine.Track(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.children)
                if (!child.isDestroyed) CopyTree(child.gameObject, copy.transform, map);
            return copy;
        }

        private static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour b) ((Behaviour)to).enabledFlag = b.enabledFlag;
            for (Type t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!engineType && !IsSerialized(f)) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map, 0));
                }
            }
        }

        /// <summary>The engine copies what it serializes: public or [SerializeField] fields of serializable types.</summary>
        private static bool IsSerialized(FieldInfo f)
        {
            if (f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsLiteral) return false;
            if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
            return IsSerializableType(f.FieldType);
        }

        private static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.Assembly == typeof(Object).Assembly && t.IsValueType) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (t.IsAbstract || t.IsInterface || t.IsGenericType || typeof(Delegate).IsAssignableFrom(t)) return false;
            return (t.Attributes & TypeAttributes.Serializable) != 0 && t.Assembly != typeof(object).Assembly && !(t.Namespace ?? "").StartsWith("System");
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case string _: return value;
                case Array a:
                    Array arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                    return arr;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) newList.Add(CopyValue(item, map, depth + 1));
                    return newList;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || t.Assembly == typeof(Object).Assembly || depth > 7) return value;
            if (!IsSerializableType(t)) return value;
            object copy = RuntimeHelpers.GetUninitializedObject(t);
            for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(copy, IsSerialized(f) ? CopyValue(f.GetValue(value), map, depth + 1) : f.GetValue(value));
            return copy;
        }
    }
}
