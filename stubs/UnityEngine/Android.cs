// Stand-in for UnityEngine's Android Java bridge (AndroidJavaClass, AndroidJavaObject). There is no device: a Java class
// that has a managed stand-in (a global class of the same simple name, e.g. AdvertsHelper) gets its calls forwarded to it
// by reflection; any other call does nothing and answers default(T), except that a Java object asked for is an empty
// AndroidJavaObject (the object exists on a device, here it does nothing).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        private static readonly Dictionary<string, Type> standIns = new Dictionary<string, Type>();
        private const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic;

        private readonly Type standIn;
        private readonly object instance;

        public AndroidJavaObject(string className, params object[] args) : this(className, false, args) { }

        protected AndroidJavaObject(string className, bool isClass, object[] args)
        {
            ClassName = className;
            standIn = FindStandIn(className);
            if (standIn != null && !isClass)
            {
                try { instance = Activator.CreateInstance(standIn, args); }
                catch (Exception e) when (e is MissingMethodException || e is TargetInvocationException)
                {
                    Debug.LogException(e is TargetInvocationException t ? t.InnerException : e);
                }
            }
        }

        private AndroidJavaObject(object wrapped)
        {
            ClassName = wrapped.GetType().Name;
            standIn = wrapped.GetType();
            instance = wrapped;
        }

        internal string ClassName { get; }

        public void Call(string methodName, params object[] args) => Invoke(methodName, false, args);
        public T Call<T>(string methodName, params object[] args) => Answer<T>(Invoke(methodName, false, args));
        public void CallStatic(string methodName, params object[] args) => Invoke(methodName, true, args);
        public T CallStatic<T>(string methodName, params object[] args) => Answer<T>(Invoke(methodName, true, args));
        public T Get<T>(string fieldName) => Answer<T>(Read(fieldName, false));
        public T GetStatic<T>(string fieldName) => Answer<T>(Read(fieldName, true));
        /// <summary>
        /// Disposing releases nothing in this stub, whereas Unity's Dispose frees the object's Java
        /// reference.
        /// </summary>
        public void Dispose() { }
        public override string ToString() => ClassName;

        /// <summary>A global class (not an engine object) named like the Java class's last segment.</summary>
        private static Type FindStandIn(string className)
        {
            string simple = className.Substring(className.LastIndexOf('.') + 1);
            if (standIns.TryGetValue(simple, out Type cached)) return cached;
            Type found = null;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic))
            {
                Type[] types;
                try { types = a.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                found = types.FirstOrDefault(t => t.Name == simple && t.Namespace == null && t.IsClass && !typeof(Object).IsAssignableFrom(t));
                if (found != null) break;
            }
            standIns[simple] = found;
            return found;
        }

        private object Invoke(string methodName, bool isStatic, object[] args)
        {
            if (standIn == null || (!isStatic && instance == null)) return null;
            args = args ?? new object[0];
            // A method is matched here by name and argument count alone, and when none is found
            // null is answered. Unity builds the JNI signature from the argument types and throws
            // AndroidJavaException when no Java method fits.
            MethodInfo m = standIn.GetMethods(Members | (isStatic ? BindingFlags.Static : BindingFlags.Instance))
                .FirstOrDefault(x => x.Name == methodName && x.GetParameters().Length == args.Length);
            if (m == null) return null;
            try { return m.Invoke(isStatic ? null : instance, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return null;
        }

        private object Read(string name, bool isStatic)
        {
            if (standIn == null || (!isStatic && instance == null)) return null;
            BindingFlags flags = Members | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
            object target = isStatic ? null : instance;
            FieldInfo f = standIn.GetField(name, flags);
            if (f != null) return f.GetValue(target);
            return standIn.GetProperty(name, flags)?.GetValue(target);
        }

        private static T Answer<T>(object result)
        {
            if (result is T t) return t;
            if (typeof(T) == typeof(AndroidJavaObject))
                return (T)(object)(result == null ? new AndroidJavaObject("java.lang.Object") : new AndroidJavaObject(result));
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, true, null) { }
    }
}
