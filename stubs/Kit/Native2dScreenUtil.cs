// Stands in for the helper library's Native2dScreenUtil: the nine screen anchors as world points under the
// orthographic Camera.main, on the z = 0 plane (the 2D world's plane; the camera looks down +z).
using UnityEngine;

public static class Native2dScreenUtil
{
    static Vector3 At(float x, float y)
    {
        var cam = Camera.main;
        var p = cam.ViewportToWorldPoint(new Vector3(x, y, -cam.transform.position.z));
        p.z = 0;
        return p;
    }

    public static Vector3 GetScreenCenter() => At(0.5f, 0.5f);
    public static Vector3 GetScreenTopCenter() => At(0.5f, 1f);
    public static Vector3 GetScreenBottomCenter() => At(0.5f, 0f);
    public static Vector3 GetScreenMiddleLeft() => At(0f, 0.5f);
    public static Vector3 GetScreenMiddleRight() => At(1f, 0.5f);
    public static Vector3 GetScreenTopLeft() => At(0f, 1f);
    public static Vector3 GetScreenTopRight() => At(1f, 1f);
    public static Vector3 GetScreenBottomLeft() => At(0f, 0f);
    public static Vector3 GetScreenBottomRight() => At(1f, 0f);
}
