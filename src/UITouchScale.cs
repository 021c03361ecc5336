/*
 * Adds press feedback to a UI element. On pointer down it raises onTouchDown and plays a scale
 * animation on target; on click it raises onTouchClick. Both events are gated by CheckEnable,
 * which reads the Button and Toggle found on target in Start.
 */
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

[DisallowMultipleComponent]
public class UITouchScale : MonoBehaviour, IPointerDownHandler, IPointerClickHandler
{
    public Transform target;

    /// <summary>
    /// = false时 挤压拉伸式缩放
    /// </summary>
    public bool onlyScale;

    /// <summary>动画时长 = =不是动画播放的速度
    /// </summary>
    public float during = 0.5f;

    /// <summary>
    /// Amount added to or subtracted from baseScale in Anim; in uniform mode it acts as a fraction,
    /// so 0.14 gives 1.14 times baseScale.
    /// </summary>
    public float changeScale = 0.14f;

    /// <summary>
    /// 点击后播放动画
    /// </summary>
    public bool animable = true;

    /// <summary>
    /// 压下播放声音
    /// </summary>
    public bool downPlaySound;

    /// <summary>
    /// 缩放基本大小
    /// </summary>
    public Vector3 baseScale = Vector3.one;

    /// <summary>
    /// 点击音效 = =
    /// </summary>
    public string clickSound = "UI/button_common";



    private Button m_btn;
    private Toggle m_Toggle;

    // Use this for initialization
    void Start()
    {
        if (!target)
        {
            target = transform;
        }

        m_btn = target.GetComponent<Button>();
        m_Toggle = target.GetComponent<Toggle>();
    }

    public UnityEvent onTouchDown;
    public UnityEvent onTouchClick;


    public void OnPointerDown( PointerEventData eventData)
    {
        if (CheckEnable())
        {
            onTouchDown.Invoke();
            if (animable)
            {
                Anim();
            }
            // downPlaySound decides whether clickSound plays here or in OnPointerClick, so one tap
            // does not play it twice.
            if (downPlaySound && !string.IsNullOrEmpty(clickSound))
            {
                AudioManager.Instance.PlaySoundEffect(clickSound);
            }
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {

        if (CheckEnable())
        {
            if (!downPlaySound && !string.IsNullOrEmpty(clickSound))
            {
                AudioManager.Instance.PlaySoundEffect(clickSound);
            }
            onTouchClick.Invoke();
        }
    }

    bool CheckEnable()
    {
        if (!enabled)
        {
            return false;
        }

        // A Toggle or Button that is present but disabled or not interactable blocks both events;
        // with neither component, only this script's enabled flag counts.
        if (m_Toggle != null)
        {
            if (!m_Toggle.IsInteractable() || !m_Toggle.enabled)
            {
                return false;
            }
        }

        if (m_btn != null)
        {
            if (!m_btn.IsInteractable() || !m_btn.enabled)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// 默认动画
    /// </summary>
    public void Anim()
    {
        if (onlyScale)
        {
            Sequence seq = DOTween.Sequence();
            // Uniform mode: with the defaults, scale goes to 1.14 and back, taking 0.25s each way;
            // z returns to 1 rather than to baseScale.z.
            seq.Append(target.DOScale(baseScale * (1 + changeScale), during / 2));
            seq.Append(target.DOScale(new Vector3(baseScale.x, baseScale.y, 1),
                during / 2));
            seq.Play();
        }
        else
        {
            Sequence seq = DOTween.Sequence();

            // Squash mode with the defaults goes to (1.14,0.86), then (0.86,1.14), then back,
            // taking 0.125, 0.125 and about 0.167s. For a mirrored (-1,1), both axes shift the
            // same way, giving (-1.14,0.86) then (-0.86,1.14), so the magnitudes still squash and
            // stretch.
            if (baseScale.x*baseScale.y>0)
            {
                seq.Append(
                target.DOScale(new Vector3(baseScale.x + changeScale, baseScale.y - changeScale, 1),
                    during / 4));
                seq.Append(
                    target.DOScale(new Vector3(baseScale.x - changeScale, baseScale.y + changeScale, 1),
                        during / 4));
            }
            else
            {
                seq.Append(
                target.DOScale(
                    new Vector3(baseScale.x - changeScale, baseScale.y - changeScale, 1),
                    during / 4));
                seq.Append(
                    target.DOScale(
                        new Vector3(baseScale.x + changeScale, baseScale.y + changeScale, 1),
                        during / 4));
            }

            seq.Append(target.DOScale(new Vector3(baseScale.x, baseScale.y, 1),
                during / 3));
            seq.Play();
        }
    }
}
