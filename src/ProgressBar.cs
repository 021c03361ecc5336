/*
 * Setting progress clamps it to 0–1, tweens the bar's x and the fill's width to match, and
 * restarts the light sweep once the light has reached its right end.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ProgressBar : MonoBehaviour
{
    public RectTransform bar;
    public RectTransform lights;
    public RectTransform probar;

    private const float Light_POS = 270f;
    private const float BAR_POS = 335f;
    private const float MIN_Pro = 30f;
    private const float MAX_pro = 367f;

    private float m_Progress;

    public float progress {
        get {
            return m_Progress;
        }

        set {
            m_Progress = value;
            m_Progress = Mathf.Clamp01(m_Progress);

            if (lights.anchoredPosition.x >= 269) {
                lights.DOKill();

                // reset pos
                lights.anchoredPosition = new Vector2(-Light_POS, lights.anchoredPosition.y);
                lights.DOAnchorPosX(Light_POS, 0.5f).SetDelay(1.0f);
            }

            bar.DOKill();
            bar.DOAnchorPosX(BAR_POS * m_Progress, 0.15f);

            // The width gets 15 extra, which is dropped once past 183.5, half of MAX_pro: 0 gives
            // 15, clamped up to 30; 0.5 gives 198.5, then 183.5; 1 gives 367.
            float overX = MAX_pro * m_Progress + 15;
            if(overX > 183.5f) {
                overX -= 15f;
            }
            Vector2 p = new Vector2(Mathf.Clamp(overX, MIN_Pro, MAX_pro), probar.sizeDelta.y);
            probar.DOSizeDelta(p, 0.15f);
        }
    }
}
