// Stand-in for the TouchScript gesture namespaces: the scripts only import them (DinnerViewController.cs), and a
// referenced assembly shows a namespace only if it holds a type. No gesture is used.
namespace TouchScript.Gestures
{
    public class Gesture { }
}

namespace TouchScript.Gestures.TransformGestures
{
    public class TransformGesture { }
}
