// Stands in for the publisher SDK's AndroidHelper and for UnityEngine.AndroidJavaObject (a Java object seen from C#).
// The game asks it only when Application.platform is Android. There is no Java side: the host sets what the
// IapManager object's static fields hold (statics); a field not set answers the type's default (platformCode 0:
// not Google Play).
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        /// <summary>Host side: the Java object's static fields by name.</summary>
        public readonly Dictionary<string, object> statics = new Dictionary<string, object>();
        /// <summary>
        /// A missing field gives default here; Unity's AndroidJavaObject throws.
        /// </summary>
        public T GetStatic<T>(string fieldName) => statics.TryGetValue(fieldName, out var v) ? (T)v : default;
    }
}

public static class AndroidHelper
{
    static readonly UnityEngine.AndroidJavaObject s_iapManager = new UnityEngine.AndroidJavaObject();
    static AndroidHelper() { UnityEngine.Host.OnReset += () => s_iapManager.statics.Clear(); }
    public static UnityEngine.AndroidJavaObject getIapManagerAndroidObject() => s_iapManager;
}
