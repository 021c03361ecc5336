// Stand-in for DOTween Pro's DOTweenPath component: a scene-made path tween. The scripts only hold one in a field
// (TestViewController.path) and never drive it, so it carries no path.
using UnityEngine;

namespace DG.Tweening
{
    public class DOTweenPath : MonoBehaviour { }
}
