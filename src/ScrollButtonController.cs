/*
 * Moves a ScrollRect by 0.1 of its normalized range on each click of this object's Button, in the
 * direction set in the inspector, with a 0.4 second DOTween animation.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class ScrollButtonController : MonoBehaviour
{
    public ScrollRect scrollRect;

    public Direction direction;


    public enum Direction {
        LeftBtn,
        RightBtn,
        TopBtn,
        DownBtn
    }

    void Start()
    {
        // The listener is added in Start, so a Button must be on the same GameObject.
        GetComponent<Button>().onClick.AddListener(OnClickBtn);
    }

    void OnClickBtn() {
        AudioManager.Instance.PlaySoundEffect("UI/button_common");
        // With no ScrollRect assigned, or with it disabled, the click sound still plays but
        // nothing scrolls.
        if(scrollRect && scrollRect.enabled) {
            if(direction == Direction.LeftBtn) {
                // The checks stop steps only once the position is at an end, so from 0.05 the
                // target is -0.05.
                if(scrollRect.horizontalNormalizedPosition > 0) {
                    scrollRect.DOHorizontalNormalizedPos(scrollRect.horizontalNormalizedPosition - 0.1f, 0.4f);
                }
            }
            else if(direction == Direction.RightBtn) {
                if(scrollRect.horizontalNormalizedPosition < 1.0f) {
                    scrollRect.DOHorizontalNormalizedPos(scrollRect.horizontalNormalizedPosition + 0.1f, 0.4f);
                }
            }
            else if(direction == Direction.TopBtn) {
                // For vertical scrolling 1 is the top, so TopBtn adds 0.1 and DownBtn subtracts
                // it.
                if(scrollRect.verticalNormalizedPosition < 1.0f) {
                    scrollRect.DOVerticalNormalizedPos(scrollRect.verticalNormalizedPosition + 0.1f, 0.4f);
                }
            }
            else if(direction == Direction.DownBtn) {
                if(scrollRect.verticalNormalizedPosition > 0) {
                    scrollRect.DOVerticalNormalizedPos(scrollRect.verticalNormalizedPosition - 0.1f, 0.4f);
                }
            }
        }
    }
}
