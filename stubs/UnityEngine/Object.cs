// Stand-in for UnityEngine's object model: Object, GameObject, Component, Behaviour and MonoBehaviour.
// Plain managed objects with the engine's semantics (== null after destruction, Instantiate copies a hierarchy,
// messages and coroutines run by the frame loop in Engine.cs); nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public class Object
    {
        private static int nextInstanceId;
        internal int instanceId = ++nextInstanceId;
        internal bool isDestroyed;
        private string objectName = "";

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName() => objectName;
        internal virtual void SetName(string value) { objectName = value; }

        /// <summary>True while the object exists (not destroyed), as the engine's implicit bool.</summary>
        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.isDestroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null), bNull = ReferenceEquals(b, null);
            if (aNull && bNull) return true;
            if (bNull) return a.isDestroyed;
            if (aNull) return b.isDestroyed;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && isDestroyed;
        public override int GetHashCode() => instanceId;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        #region Instantiate and destroy

        public static Object Instantiate(Object original) => Cloner.Clone(original, null, null);

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Clone(original, position, rotation);

        internal virtual Object CloneAsset()
        {
            Object copy = (Object)MemberwiseClone();
            copy.instanceId = ++nextInstanceId;
            copy.isDestroyed = false;
            copy.objectName = objectName + "(Clone)";
            return copy;
        }

        /// <summary>Removes the object at the end of the frame (OnDisable and OnDestroy run then).</summary>
        public static void Destroy(Object obj) => Engine.ScheduleDestroy(obj);

        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        #endregion

        #region Find

        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();

        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject go in Engine.AllGameObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.components)
                    if (type.IsInstanceOfType(c) && !c.isDestroyed) found.Add(c);
            }
            return found.ToArray();
        }

        #endregion
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal bool dontDestroyOnLoad;
        internal bool isPrefab;
        private Transform transformComponent;

        public int layer;
        /// <summary>
        /// Any string is accepted as a tag in this stub, unlike Unity, where assigning a tag that
        /// is not defined in the project throws.
        /// </summary>
        public string tag = "Untagged";

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool register)
        {
            this.name = name;
            transformComponent = new Transform();
            Attach(transformComponent);
            if (register) Engine.Register(this);
        }

        public Transform transform => transformComponent;
        public GameObject gameObject => this;

        #region Activity

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transformComponent; t != null; t = t.parent)
                    if (!t.gameObject.activeSelfFlag) return false;
                return !isDestroyed;
            }
        }

        /// <summary>Engine 4 form: reads activeInHierarchy, writes SetActive.</summary>
        public bool active
        {
            get { return activeInHierarchy; }
            set { SetActive(value); }
        }

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            Engine.ChangeActivity(this, () => activeSelfFlag = value);
        }

        public void SetActiveRecursively(bool state)
        {
            Engine.ChangeActivity(this, () => SetSelfRecursively(transform, state));
        }

        private static void SetSelfRecursively(Transform t, bool state)
        {
            t.gameObject.activeSelfFlag = state;
            foreach (Transform child in t.children) SetSelfRecursively(child, state);
        }

        #endregion

        #region Components

        internal void Attach(Component c)
        {
            c.owner = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            Component c = Engine.CreateComponent(componentType);
            Attach(c);
            Engine.ComponentAdded(c);
            return c;
        }

        public Component AddComponent(string className)
        {
            Type t = Engine.FindType(className);
            if (t == null)
            {
                Debug.LogError("AddComponent: the class named '" + className + "' could not be found.");
                return null;
            }
            return AddComponent(t);
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (!c.isDestroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in components)
                if (!c.isDestroyed && Engine.IsOfTypeName(c.GetType(), type)) return c;
            return null;
        }

        public T[] GetComponents<T>() => components.Where(c => !c.isDestroyed).OfType<T>().ToArray();

        public T[] GetComponentsInChildren<T>(bool includeInactive) =>
            Engine.Descendants(transform, includeInactive).SelectMany(t => t.gameObject.GetComponents<T>()).ToArray();

        public Renderer renderer => GetComponent<Renderer>();
        public Collider collider => GetComponent<Collider>();
        public Rigidbody rigidbody => GetComponent<Rigidbody>();
        public Camera camera => GetComponent<Camera>();

        #endregion

        #region Messages

        public void SendMessage(string methodName)
        {
            if (!Engine.SendMessageTo(this, methodName))
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options)
        {
            bool received = false;
            foreach (Transform t in Engine.Descendants(transform, false).ToList())
                received |= Engine.SendMessageTo(t.gameObject, methodName);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        #endregion

        #region Find

        /// <summary>Finds an active object by name, or by a path such as "Parent/Child".</summary>
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            string[] parts = name.Split('/');
            bool rootOnly = name.StartsWith("/");
            string first = rootOnly ? parts[1] : parts[0];
            string rest = string.Join("/", parts.Skip(rootOnly ? 2 : 1));
            foreach (GameObject go in Engine.AllGameObjects())
            {
                if (go.name != first || (rootOnly && go.transform.parent != null)) continue;
                GameObject target = rest.Length == 0 ? go : go.transform.Find(rest)?.gameObject;
                if (target != null && target.activeInHierarchy) return target;
            }
            return null;
        }

        #endregion
    }

    public class Component : Object
    {
        internal GameObject owner;
        internal bool awakened;

        internal override string GetName() => owner != null ? owner.name : base.GetName();
        internal override void SetName(string value) { if (owner != null) owner.name = value; else base.SetName(value); }

        public GameObject gameObject => owner;
        public Transform transform => owner?.transform;

        public string tag
        {
            get { return owner.tag; }
            set { owner.tag = value; }
        }

        public T GetComponent<T>() => owner.GetComponent<T>();
        public Component GetComponent(string type) => owner.GetComponent(type);
        public T[] GetComponentsInChildren<T>() => owner.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => owner.GetComponentsInChildren<T>(includeInactive);

        public Renderer renderer => owner.renderer;
        public Collider collider => owner.collider;
        public Rigidbody rigidbody => owner.rigidbody;
        public Camera camera => owner.camera;

        public void SendMessage(string methodName) => owner.SendMessage(methodName);
        public void BroadcastMessage(string methodName, SendMessageOptions options) => owner.BroadcastMessage(methodName, options);
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;

        /// <summary>Disabled behaviours get no Update; switching runs OnEnable/OnDisable on an active object.</summary>
        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                Engine.EnabledChanged(this);
            }
        }
    }

    /// <summary>Base of the game's scripts; its messages (Awake, Start, Update...) are called by the frame loop in Engine.</summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        internal bool enableCalled;

        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public Coroutine StartCoroutine(string methodName, object value)
        {
            IEnumerator routine = Engine.CallForCoroutine(this, methodName, value);
            return routine == null ? null : Engine.StartCoroutine(this, routine);
        }

        public void StopAllCoroutines() => Engine.StopCoroutines(this, c => true);

        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.AddInvoke(this, methodName, time, repeatRate);

    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>A running coroutine; yielding it waits until it has finished.</summary>
    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitFor;
        internal float resumeTime;
        internal int stepFrame;
        internal bool done;
    }
}
