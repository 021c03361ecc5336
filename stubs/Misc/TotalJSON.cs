// Stand-in for Leguar.TotalJSON: the scripts only import the namespace (CheckListPopup.cs), and a referenced
// assembly shows a namespace only if it holds a type. Nothing of it is used.
namespace Leguar.TotalJSON
{
    public class JSON { }
}
