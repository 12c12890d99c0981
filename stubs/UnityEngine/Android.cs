// Stand-in for UnityEngine's Android Java bridge (AndroidJavaClass, AndroidJavaObject): there is no device here, so every
// call does nothing and answers default(T).
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { ClassName = className; }

        internal string ClassName { get; }

        public void Call(string methodName, params object[] args) { }
        public T Call<T>(string methodName, params object[] args) => default(T);
        public void CallStatic(string methodName, params object[] args) { }
        public T CallStatic<T>(string methodName, params object[] args) => default(T);
        public T Get<T>(string fieldName) => default(T);
        public T GetStatic<T>(string fieldName) => default(T);
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
