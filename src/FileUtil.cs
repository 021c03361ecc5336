using UnityEngine;

// URL prefix of StreamingAssets for WWW loads: callers append a relative path ("storyboard/4.png").
public static class FileUtil
{
    public static string streamingAssetPath
    {
        get
        {
            // On Android streamingAssetsPath is already a jar: URL.
            if (Application.platform == RuntimePlatform.Android)
                return Application.streamingAssetsPath + "/";
            return "file://" + Application.streamingAssetsPath + "/";
        }
    }
}
