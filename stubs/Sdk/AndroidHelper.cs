// Stands in for the publisher SDK's AndroidHelper and for UnityEngine.AndroidJavaObject (a Java object seen from C#).
// The game asks it only when Application.platform is Android. There is no Java side, so GetStatic answers the
// type's default (platformCode 0: not Google Play).
namespace UnityEngine
{
    public class AndroidJavaObject
    {
        public T GetStatic<T>(string fieldName) => default;
    }
}

public static class AndroidHelper
{
    public static UnityEngine.AndroidJavaObject getIapManagerAndroidObject() => new UnityEngine.AndroidJavaObject();
}
