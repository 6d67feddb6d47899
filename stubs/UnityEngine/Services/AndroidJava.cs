// Stand-in for Unity's AndroidJavaObject and AndroidJavaClass: calls on com.brivania.library.AFSDK go to the AFSDK stand-in, SupportClass answers the app version from it, other Java classes do nothing.
using System;
using System.Globalization;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        private readonly string mClassName;

        public AndroidJavaObject(string className, params object[] args)
        {
            mClassName = className;
        }

        public void Call(string methodName, params object[] args) => Invoke(methodName, args);
        public T Call<T>(string methodName, params object[] args) => As<T>(Invoke(methodName, args), methodName);
        public void CallStatic(string methodName, params object[] args) => Invoke(methodName, args);
        public T CallStatic<T>(string methodName, params object[] args) => As<T>(Invoke(methodName, args), methodName);
        /// <summary>
        /// Field reads and writes reach no Java object in this stub, unlike Unity, which reads and
        /// sets the Java field: Get gives default (or a new object named class plus "." plus field
        /// when T is AndroidJavaObject) and Set does nothing.
        /// </summary>
        public T Get<T>(string fieldName) => As<T>(null, fieldName);
        public void Set<T>(string fieldName, T val) { }
        public T GetStatic<T>(string fieldName) => As<T>(null, fieldName);
        public void SetStatic<T>(string fieldName, T val) { }
        public void Dispose() { }

        private object Invoke(string methodName, object[] args)
        {
            if (mClassName == AFSDK.SupportClassName && methodName == "A_GetVersion") return AFSDK.GetValue("Version");
            return mClassName == AFSDK.ClassName ? AFSDK.Call(methodName, args ?? new object[0]) : null;
        }

        private T As<T>(object value, string member)
        {
            if (value is T t) return t;
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(mClassName + "." + member);
            if (value == null) return default;
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
