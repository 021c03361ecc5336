// Stands in for the publisher SDK's AndroidHelper and for UnityEngine.AndroidJavaObject (a Java object seen from C#).
// The game asks it only when Application.platform is Android. The IAP manager's statics are empty unless a test
// sets them, so GetStatic answers the type's default (platformCode 0: not Google Play).
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        public readonly string className;
        public readonly Dictionary<string, object> statics = new Dictionary<string, object>();

        public AndroidJavaObject(string className)
        {
            this.className = className;
        }

        public T GetStatic<T>(string fieldName)
        {
            object value;
            return statics.TryGetValue(fieldName, out value) ? (T)value : default(T);
        }
    }
}

public static class AndroidHelper
{
    static UnityEngine.AndroidJavaObject iapManager;

    static AndroidHelper()
    {
        UnityEngine.Host.OnReset += () => iapManager = null;
    }

    public static UnityEngine.AndroidJavaObject getIapManagerAndroidObject()
    {
        if (iapManager == null)
            iapManager = new UnityEngine.AndroidJavaObject("IapManager");
        return iapManager;
    }
}
