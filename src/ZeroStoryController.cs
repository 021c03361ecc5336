using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// ==================
/// 剧情播放控制类
/// ==================
/// </summary>
public class ZeroStoryController : BaseView {
}
