/*
 * Runs a pick-a-box reward popup: showing it enables the Animator, OnAnimComplete turns on the
 * three box buttons, and a click on a box starts the reveal. OnClickBox disables all boxes, marks
 * the chosen one, and builds a random icon path from awardsFormat. It then loads that sprite into
 * reward and starts ShowRewardAnim. ShowRewardAnim flies the reward out, fades the boxes and plays
 * the particle, then waits 3 seconds before calling OnComplete and, if autoMap is set, loading
 * SceneMap.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using System;

public class PresentPopupController : BasePopUp {

    [Space]
    public Image bg;
    public Image title;
    public Image box1;
    public Image box2;
    public Image box3;
    public Image reward;
    public ParticleSystem paticle;
    public Transform itemLight;

    [Header("数据")]
    public TextAsset csv;
    public Data[] datas;
    public Action OnComplete;

    public bool autoMap = true;

    /// <summary>
    /// Icon path templates, one per clothing category; {0} is replaced by an icon number from 1 to
    /// 6.
    /// </summary>
    string[] awardsFormat = {
        "Assets/Preloads/Texture/matchpk/bag/icon/{0}.png",
        "Assets/Preloads/Texture/matchpk/bottoms/icon/{0}.png",
        "Assets/Preloads/Texture/matchpk/coat/icon/{0}.png",
        "Assets/Preloads/Texture/matchpk/necklace/icon/{0}.png",
        "Assets/Preloads/Texture/matchpk/top/icon/{0}.png"
    };

    protected override void OnStart() {
        base.OnStart();
    }

    protected override void OnShow() {
        base.OnShow();   

        GetComponent<Animator>().enabled = true;
    }

    public void OnAnimComplete() {
        box1.GetComponent<Button>().interactable = true;
        box2.GetComponent<Button>().interactable = true;
        box3.GetComponent<Button>().interactable = true;
    } 

    public void OnClickBox(Image img) {
        AudioManager.Instance.PlaySoundEffect("UI/button_common");
        // Disabling all three buttons at once means only one box can be picked; only
        // OnAnimComplete turns them back on.
        box1.GetComponent<Button>().interactable = false;
        box2.GetComponent<Button>().interactable = false;
        box3.GetComponent<Button>().interactable = false;
        
        // The box's first child is lifted 50 local units over 0.2 seconds to mark the chosen box.
        Transform bg = img.transform.GetChild(0);
        bg.DOLocalMoveY(50, 0.2f);
        

        itemLight.gameObject.SetActive(true);
        itemLight.localPosition = img.transform.localPosition;


        // The reward starts at the chosen box's position, so the later tweens launch it out of
        // that box.
        reward.rectTransform.anchoredPosition = img.rectTransform.anchoredPosition;

        // The int overload of Random.Range excludes its upper bound, so the index here is 0 to 4
        // for the five templates.
        int formatIndex = UnityEngine.Random.Range(0, awardsFormat.Length);
        if(formatIndex == awardsFormat.Length) {
            formatIndex = awardsFormat.Length - 1;
        }
        string fileFormat = awardsFormat[formatIndex];

        int iconNumber = UnityEngine.Random.Range(1, 7); // 1 - 6
        if(iconNumber > 6) {
            iconNumber = 6;
        }

        // For example, index 2 with number 4 gives the coat template filled with 4.
        string file = string.Format(fileFormat, iconNumber);

        StartCoroutine(LoadSpriteAndReplace(file, reward, obj => {
            // Native size is applied once the sprite has loaded, so the scale tweens work from the
            // image's real size.
            reward.SetNativeSize();
            StartCoroutine(ShowRewardAnim());
        }));
    }

    IEnumerator ShowRewardAnim() {

        AudioManager.Instance.PlaySoundEffect("UI/magic");
        reward.color = Color.white; // reset
        reward.transform.localScale = Vector3.zero;

        // The scale and the rise to y = 70 run together for one second. The yield waits for the
        // drop to y = -80, which starts after a 1.2 second delay, so the coroutine resumes at
        // about 2.2 seconds, after the rise has finished.
        reward.transform.DOScale(1.0f, 1.0f);
        reward.rectTransform.DOAnchorPos(new Vector2(0, 70), 1.0f).SetEase(Ease.OutExpo);

        
        yield return reward.rectTransform.DOAnchorPos(new Vector2(0, -80), 1.0f)
        .SetEase(Ease.InExpo)
        .SetDelay(1.2f)
        .WaitForCompletion();

        box1.DOFade(0.0f, 0.3f);
        box2.DOFade(0.0f, 0.3f);
        box3.DOFade(0.0f, 0.3f);

        Image subLight = itemLight.GetChild(0).GetComponent<Image>();

        subLight.DOFade(0.0f, 0.3f);

        paticle.transform.position = reward.transform.position;
        paticle.Play();

        Image child1 = box1.transform.GetChild(0).GetComponent<Image>();
        Image child2 = box2.transform.GetChild(0).GetComponent<Image>();
        Image child3 = box3.transform.GetChild(0).GetComponent<Image>();
        child1.DOFade(0.0f, 0.3f);
        child2.DOFade(0.0f, 0.3f);
        child3.DOFade(0.0f, 0.3f);

        // The endless 1 to 1.5 pulse keeps running through the 3 second wait below.
        reward.transform.DOScale(1.5f, 0.75f).SetLoops(-1, LoopType.Yoyo);

        yield return new WaitForSeconds(3);
        if(OnComplete != null) {
            OnComplete();
        }

        if(autoMap) {
            Loading.Create("SceneMap");
        }
    }

    [System.Serializable]
    public class Data {
        public string lv;
        public string id;
        public string img;
    }
}
