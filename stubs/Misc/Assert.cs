// Stand-in for UnityEngine.Assertions: the scripts only import the namespace (BaseTool.cs), which a referenced
// assembly shows only if it holds a type. No assertion is called.
namespace UnityEngine.Assertions
{
    public static class Assert { }
}
