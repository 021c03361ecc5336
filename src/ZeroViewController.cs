/*
 * Empty view class deriving from BaseView with no members.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ZeroViewController : BaseView {
}
