// Stand-in for Unity's Java bridge (AndroidJavaObject, AndroidJavaClass). There is no Java device
// behind it: every call and field read gives the default answer (0, false, null), and a Java object
// asked for is a blank one, so a script walks the same path as on a device that has nothing to report.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        private readonly string _className;

        public AndroidJavaObject(string className, params object[] args)
        {
            _className = className;
        }

        private static T Answer<T>()
        {
            if (typeof(T) == typeof(AndroidJavaObject))
            {
                return (T)(object)new AndroidJavaObject("java.lang.Object");
            }
            return default(T);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return Answer<T>();
        }

        public T Get<T>(string fieldName)
        {
            return Answer<T>();
        }

        public T GetStatic<T>(string fieldName)
        {
            return Answer<T>();
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return Answer<T>();
        }

        public void Dispose()
        {
        }

        public override string ToString()
        {
            return _className;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
