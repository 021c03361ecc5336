/*
 * Gives a UI element a click response: a scale bounce, a click sound and the onTouchClick event.
 * Awake picks the target transform and its resting scale, and Start caches any Button or Toggle on
 * that target. Each click passes through CheckEnable, which rejects disabled or non-interactable
 * controls and clicks that come too soon after the last accepted one. An accepted click stores its
 * time, plays Anim, and then plays the sound and fires the event unless a locked BaseTool stops
 * it.
 */
using DG.Tweening;

[UnityEngine.DisallowMultipleComponent]
public class UITouch : UnityEngine.MonoBehaviour, UnityEngine.EventSystems.IPointerDownHandler, UnityEngine.EventSystems.IPointerClickHandler {
    public UnityEngine.Transform target;
    public float changeScale = 0.12f;
    public float during = 0.5f;
    public bool onlyScale = false;

    public bool animable = true;
    [UnityEngine.HideInInspector]
    public UnityEngine.Vector3 baseScale = UnityEngine.Vector3.zero;
    [UnityEngine.HideInInspector]
    public float minClickInterval = 0.35f;      //0.35second
    public string clickSound = GalneTor.GameSound.COMMON.BUTTON;

    private UnityEngine.UI.Button m_btn;
    private UnityEngine.UI.Toggle m_Toggle;
    private float m_touchTimeDelta;
    public UnityEngine.Events.UnityEvent onTouchClick;

    private bool downPlaySound = false;

    private void Awake() {
        if (!target)
            target = this.transform;

        // A non-zero baseScale set beforehand is kept, so only an unset value takes the target's
        // current local scale.
        if (UnityEngine.Vector3.zero == baseScale) {
            baseScale = target.transform.localScale;
        }

        m_touchTimeDelta = 0f;
    }

    private void Start() {
        // Cached once here, so a Button or Toggle added to the target later is never checked by
        // CheckEnable.
        this.m_btn = target.GetComponent<UnityEngine.UI.Button>();
        this.m_Toggle = target.GetComponent<UnityEngine.UI.Toggle>();
    }

    public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData) {
    }

    public void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData) {
        if (CheckEnable()) {
            // The time is stored before the lock check, so a click on a locked tool still animates
            // and still starts the click interval.
            m_touchTimeDelta = UnityEngine.Time.realtimeSinceStartup;

            if (animable) {
                Anim();
            }

            var chkTool = this.GetComponent<BaseTool>();
            if(null != chkTool && chkTool.IsLocked) {
                return;     //去除额外消耗
            }

            if (!downPlaySound && !string.IsNullOrEmpty(clickSound))
                AudioManager.Instance.PlaySoundEffect(clickSound);

            onTouchClick.Invoke();
        }
    }

    /// <summary>
    /// 检查是否能够响应点击事件
    /// </summary>
    /// <returns></returns>
    private bool CheckEnable() {
        if (!this.enabled)
            return false;

        if (null != m_Toggle) {
            if (!m_Toggle.IsInteractable() || !m_Toggle.enabled)
                return false;
        }

        if (null != m_btn) {
            if (!m_btn.IsInteractable() || !m_btn.enabled)
                return false;
        }

        // Intervals under 0.02 seconds turn the throttle off. Because the stored time starts at 0,
        // clicks in the first 0.35 seconds after startup are also rejected. Example: last click at
        // 10.0, now 10.2, 0.2 < 0.35, so the click is rejected.
        if (minClickInterval >= 0.02f) {     //if value is too small, ignore it
            if ((UnityEngine.Time.realtimeSinceStartup - m_touchTimeDelta) < minClickInterval) {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// 执行缩放操作[有回弹]
    /// </summary>
    public void Anim() {
        if (onlyScale) {
            var seq = DOTween.Sequence();
            // With a base of 1 and changeScale 0.12, the target grows to 1.12 over half of during,
            // then returns to the base x and y with z set to 1.
            seq.Append(target.DOScale(baseScale * (1.0f + changeScale), during / 2.0f));
            seq.Append(target.DOScale(new UnityEngine.Vector3(baseScale.x, baseScale.y, 1), during / 2.0f));
            seq.Play();
        } else {
            var seq = DOTween.Sequence();
            // When x and y have the same sign, the target squashes one way and then the other.
            // Otherwise it shrinks on both axes and then grows.
            if (baseScale.x * baseScale.y > 0) {
                seq.Append(target.DOScale(new UnityEngine.Vector3(baseScale.x + changeScale, baseScale.y - changeScale, 1), during / 4.0f));
                seq.Append(target.DOScale(new UnityEngine.Vector3(baseScale.x - changeScale, baseScale.y + changeScale, 1), during / 4.0f));
            } else {
                seq.Append(target.DOScale(new UnityEngine.Vector3(baseScale.x - changeScale, baseScale.y - changeScale, 1), during / 4.0f));
                seq.Append(target.DOScale(new UnityEngine.Vector3(baseScale.x + changeScale, baseScale.y + changeScale, 1), during / 4.0f));
            }
            // The settle step takes a third of during, so the whole bounce lasts 5/6 of during.
            // With 0.5, that is 0.125 + 0.125 + 0.167 ≈ 0.42 seconds.
            seq.Append(target.DOScale(new UnityEngine.Vector3(baseScale.x, baseScale.y, 1), during / 3.0f));
            seq.Play();
        }
    }
}
