/*
 * Locks a scene behind an overlay: it stretches over its parent, fades a mask in, bounces and then
 * pulses the lock button, and opens an IAP popup offering a video unlock for unlockId. Either the
 * popup's unlock callback or the event_unlock_level message runs Remove, which animates the
 * overlay away, calls removed and destroys it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
public class ScenLockedController : MonoBehaviour
{
    public static ScenLockedController Instance;
    private Tween m_yoyoTween;
    public Image mask;
    public Transform lockBtn;

    [HideInInspector]
    public string unlockId;

    public System.Action removed;

    private Vector3 m_LockSc;

    private IEnumerator Start() {
        (transform as RectTransform).offsetMin = new Vector2(0, 0);
        (transform as RectTransform).offsetMax = new Vector2(0, 0);

        Instance = this;
        m_LockSc = lockBtn.localScale;
        mask.color = new Color(0, 0, 0, 0.0f);
        lockBtn.localScale = Vector3.zero;

        // The button stays disabled until the intro animation and popup are done, so the lock
        // can't be clicked mid-intro.
        lockBtn.GetComponent<Button>().enabled = false;

        yield return mask.DOFade(0.7f, 0.25f).WaitForCompletion();
        yield return lockBtn.DOScale(m_LockSc, 0.5f).SetEase(Ease.OutBounce).WaitForCompletion();

        m_yoyoTween = lockBtn.transform.DOScale(m_LockSc * 1.1f, 1.0f).SetLoops(-1, LoopType.Yoyo);

        yield return new WaitForSeconds(0.25f);
        ShowVideoAlert();

        lockBtn.GetComponent<Button>().enabled = true;
        Messenger.AddListener("event_unlock_level", Remove);
    }

    void ShowVideoAlert() {
            string prefab = "MiniIapPopup";

            Transform t = UnityEngine.Object.Instantiate(Resources.Load<Transform>(prefab));
            t.SetParent(transform.parent);
            t.localScale = Vector3.one;
            t.localPosition = Vector3.zero;

            var iap = t.GetComponent<IapPopUp>();
            iap.shopType = IapPopUp.IapShopType.Full_Level;
            iap.SetVideoUnlockCallback(unlockId, OnUnlock);
    }

    void OnUnlock() {
        UnlockManager.instance.SaveMapSceneUnlocked(unlockId);
        Remove();
    }
    
    public void OnClickMap() {
        Loading.Create("SceneMap");
    }

    public void OnClickLock() {
        // m_yoyoTween is null until the intro reaches the pulse and again after Remove, so clicks
        // at those times are ignored.
        if(!enabled || m_yoyoTween == null) {
            return ;
        }

        AudioManager.Instance.PlaySoundEffect("UI/button_common");
        ShowVideoAlert();
    }

    public void Remove() {
        AudioManager.Instance.PlaySoundEffect("UI/KeyUnlock");

        // The listener is removed first, enabled is cleared and the pulse is killed, so later
        // clicks and events do nothing while the fade-out runs.
        Messenger.RemoveListener("event_unlock_level", Remove);
        enabled = false;
        m_yoyoTween.Kill();
        m_yoyoTween = null;
        lockBtn.GetComponent<Button>().interactable = false;
        lockBtn.DOScale(0.0f, 0.4f).SetEase(Ease.InOutBack);
        mask.DOFade(0.0f, 0.25f).SetDelay(0.3f).OnComplete(() => {
            if(removed != null) {
                removed();
            }
            // Instance is cleared only after the fade, when the object is destroyed.
            Destroy(gameObject);
            Instance = null;
        });
    }
}
