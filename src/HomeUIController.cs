/*
 * Animates the home menu UI. Start positions the menu for the current ad and unlock state, and
 * repeats that each time the shop closes. OnEnter, called by the manager, plays a timed entry: the
 * menu items step in after 6 seconds, the play button one second later, and then the button
 * pulses. Pressing play plays its effects and asks the manager to end the scene.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using GalneTor;

public class HomeUIController : MonoBehaviour
{
    private HomeManager Manager;

    public MenuKit menuKit;
    public UnityEngine.UI.RawImage btnPlay;
    public RectTransform itemMusic, itemFB;
    public Transform itemMoregame;
    public RectTransform layerBenner;

    // Use this for initialization
    void Start()
    {
        Manager = HomeManager.Instance;
        menuKit.onCloseShopCallback += UpdateMenu;
        UpdateMenu();
        StartCoroutine(UpdateMoregamePosition());
    }

    #region methods

    public void OnEnter()
    {
        StartCoroutine(StartStepIn());
    }

    public void OnExit()
    {
    }

    /// <summary>
    /// The wait for stepM.duration lets MoveIn finish before ScaleLoop starts, and the easing is
    /// switched to linear only for the pulsing loop.
    /// </summary>
    private IEnumerator StartStepIn()
    {
        yield return new WaitForSeconds(6);

        menuKit.gameObject.SetActive(true);
        //stepIn items seq..
        menuKit.StartItemStepIn(0.5f);

        yield return new WaitForSeconds(1);

        //playbtn stepIn..
        ActionKit stepM = btnPlay.GetComponent<ActionKit>();
        stepM.MoveIn();
        yield return new WaitForSeconds(stepM.duration);
        stepM.easeIn = Ease.Linear;
        stepM.easeOut = Ease.Linear;
        stepM.ScaleLoop(1, 1.2f);

        yield return 0;
    }

    #region btn callback

    public void OnClickTitle()
    {
        AudioManager.Instance.PlaySoundEffect("home/1");
    }

    public void OnClickPlay()
    {
        AudioManager.Instance.PlaySoundEffect("effect/play_magic");
        btnPlay.GetComponentInChildren<Particle2DUGUI>().Play();
        Manager.OnSceneEnd();
    }

    #endregion


    #endregion

    #region init

    void UpdateMenu()
    {
        UpdateMenuPosition();

        UpdateMenuItemPosition();
    }

    void UpdateMenuItemPosition()
    {
        // Only with the full version unlocked do the music and FB items slide to x -190 and -310.
        // Each ActionKit's stored position is refreshed in OnComplete, after the 0.2s slide, so it
        // reads the new x.
        if (UnlockManager.instance.GetUnlockFullVersion())
        {
            itemMusic.DOAnchorPosX(-190, 0.2f).OnComplete(() =>
            {
                itemMusic.GetComponent<ActionKit>().ReInitOriginalAnchoredPosition();
            });
            itemFB.DOAnchorPosX(-310, 0.2f).OnComplete(() => { itemFB.GetComponent<ActionKit>().ReInitOriginalAnchoredPosition(); });
        }
    }

    void UpdateMenuPosition()
    {
        RectTransform rt = menuKit.GetComponent<RectTransform>();

        // Without ad removal, the menu follows the banner layer in world y; with it, the anchored
        // y returns to 0.
        if (PluginManager.Instance.IsAdRemovedByIAP)
        {
            rt.DOAnchorPosY(0, 0.2f);
        }
        else
        {
            rt.DOMoveY(layerBenner.position.y, 0.2f);
        }
    }

    IEnumerator UpdateMoregamePosition()
    {
        yield return new WaitForSeconds(2);
        itemMoregame.transform.localPosition = Vector3.zero;
    }

    #endregion
}
