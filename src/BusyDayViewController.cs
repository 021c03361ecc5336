/*
 * Handles the repair game view, where dragged tools fix broken objects. Mop, cloth and
 * extinguisher tools fade their targets on each hover call and count the cleared ones. When the
 * tool tweens back with enough targets cleared, it is reported done to BusyDayUIController. The
 * screwdriver opens camera or wire puzzles, and both must finish before that tool is done. The
 * needle tool sews along child points of its target, then opens the bag popup, whose finish marks
 * the bag fixed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using GalneTor;

public class BusyDayViewController : BaseView {
    [Space]
    public GameObject viewPanel;
    public GameObject layerView;

    [Space]
    public GameObject bagOK;
    public GameObject bagBad;

    public GameObject bulbOK;
    public GameObject bulbBad;

    public GameObject cameraOK;
    public GameObject cameraBad;

    private BusyDayManager Manager;
    private BusyDayUIController  uiController;

    /// <summary>
    /// Counts of cleared targets per tool; the back handlers compare them with 4, 4 and 2.
    /// </summary>
    private int countMabu = 0;
    private int countTuoba = 0;
    private int countMieHuoQi = 0;

    // Use this for initialization
    void Start () {
        viewPanel.SetActive(false);
        layerView.SetActive(false);

        Manager = BusyDayManager.Instance;
        uiController = Manager.uiController;
    }

    #region [Init/Exit]
    public void OnEnter() {
        viewPanel.SetActive(true);
        layerView.SetActive(true);
    }

    public void OnExit() {
        viewPanel.SetActive(false);
        layerView.SetActive(false);
    }
    #endregion

    #region Check View
    /// <summary>
    /// Called on each hover and lowers alpha by 0.04, so from full opacity about 24 calls reach the
    /// 0.05 threshold (1 − 24 × 0.04 = 0.04).
    /// </summary>
    public void OnHoverToolMabu(CollisionTriggerTool tool) {
        SpriteRenderer sr = tool.currentCollider.GetComponent<SpriteRenderer>();
        Color colorSR = sr.color;
        colorSR.a -= 0.04f;
        sr.color = colorSR;

        if (sr.color.a < 0.05f) {
            countMabu += 1;
            // Removing the collider keeps a cleared target from being hovered and counted again.
            DestroyImmediate(tool.currentCollider);
            sr.gameObject.SetActive(false);

            colorSR.a = 0f;
            sr.color = colorSR;

            // Unsubscribing before subscribing keeps a single handler on the drager, even when
            // several targets clear during one drag.
            tool.drager.OnTweenOverAction -= OnToolMabuBack;
            tool.drager.OnTweenOverAction += OnToolMabuBack;
            // Clearing the path means later drags of this tool start without the drag voice.
            tool.startDragVoicePath = null;

            GamePageManager.PlayParticle(EGameParticle.TOGETHER, sr.transform.position);
        }
    }

    /// <summary>
    /// Runs when the dragged tool finishes tweening back, and marks the tool done only if exactly
    /// four targets are cleared by then.
    /// </summary>
    void OnToolMabuBack(UGUIDrag drager) {
        drager.OnTweenOverAction -= OnToolMabuBack;

        if(countMabu == 4)
            uiController.SetToolDone("ToolMaBu");
    }

    public void OnHoverToolTuoba(CollisionTriggerTool tool) {
        SpriteRenderer sr = tool.currentCollider.GetComponent<SpriteRenderer>();
        Color colorSR = sr.color;
        colorSR.a -= 0.04f;
        sr.color = colorSR;

        if (sr.color.a < 0.05f) {
            countTuoba += 1;
            DestroyImmediate(tool.currentCollider);
            sr.gameObject.SetActive(false);

            colorSR.a = 0f;
            sr.color = colorSR;

            tool.drager.OnTweenOverAction -= OnToolTuobaBack;
            tool.drager.OnTweenOverAction += OnToolTuobaBack;
            tool.startDragVoicePath = null;

            GamePageManager.PlayParticle(EGameParticle.TOGETHER, sr.transform.position);
        }
    }

    void OnToolTuobaBack(UGUIDrag drager) {
        drager.OnTweenOverAction -= OnToolTuobaBack;

        if(countTuoba == 4)
            uiController.SetToolDone("ToolTuoBa");
    }

    public void OnHoverToolMieHuoQi(CollisionTriggerTool tool) {
        SpriteRenderer sr = tool.currentCollider.GetComponent<SpriteRenderer>();
        Color colorSR = sr.color;
        // Fire fades much more slowly: at 0.003 per call, full alpha needs 327 calls to drop below
        // 0.02 (1 − 327 × 0.003 = 0.019).
        colorSR.a -= 0.003f;
        sr.color = colorSR;

        // The target's first child must hold a ParticleSystem; its start color follows the sprite,
        // so the flames fade along with it.
        var particle = tool.currentCollider.transform.GetChild(0).GetComponent<ParticleSystem>();
        ParticleSystem.MainModule mainParticle = particle.main;
        mainParticle.startColor = sr.color;

        if (sr.color.a < 0.02f) {
            countMieHuoQi += 1;
            DestroyImmediate(tool.currentCollider);
            sr.gameObject.SetActive(false);

            colorSR.a = 0f;
            sr.color = colorSR;

            tool.drager.OnTweenOverAction -= OnToolMieHuoQiBack;
            tool.drager.OnTweenOverAction += OnToolMieHuoQiBack;
            tool.startDragVoicePath = null;

            GamePageManager.PlayParticle(EGameParticle.TOGETHER, sr.transform.position);
        }
    }

    void OnToolMieHuoQiBack(UGUIDrag drager) {
        drager.OnTweenOverAction -= OnToolMieHuoQiBack;

        if(countMieHuoQi == 2)
            uiController.SetToolDone("ToolMieHuoQi");
    }

    // DropView
    public void OnHoverToolLuosidao(CollisionTriggerTool tool) {
        // The tool is disabled while BackPosition sends it home and is then enabled again; the
        // popup chosen by the collider's name does the actual repair.
        tool.enabled = false;
        tool.SetDragEnable(false);

        tool.drager.OnTweenOverAction -= OnToolLuosidaoBack;
        tool.drager.OnTweenOverAction += OnToolLuosidaoBack;
        tool.drager.BackPosition();

        tool.enabled = true;
        tool.SetDragEnable(true);

        GameObject dropObj = tool.currentCollider.gameObject;

        if (dropObj.name == "camera_collider") {
            AudioManager.Instance.PlaySoundEffect("lv3/5");
            BasePopUp.Show<PuzzleCameraPopupController>("PuzzleCameraPopup", dropObj.transform);

		} else if (dropObj.name == "bulb_collider") {
            AudioManager.Instance.PlaySoundEffect("lv3/4");
            BasePopUp.Show<WireLinkPopupController>("WireLinkPopup", dropObj.transform);

		}
	}

    void OnToolLuosidaoBack(UGUIDrag drager) {
        drager.OnTweenOverAction -= OnToolLuosidaoBack;
    }

    public void OnFinishPuzzleCamera(Transform target) {
        // Returns early once the camera is fixed, so a repeat call plays no second particle and
        // starts no second check.
        if (cameraOK.activeSelf) return;

        cameraOK.SetActive(true);
        cameraBad.SetActive(false);

        // Falls back to the OK object's position when no target is passed.
        Vector3 pos = (null != target)? target.position: cameraOK.transform.position;
        GamePageManager.PlayParticle(EGameParticle.TOGETHER, pos);

        StartCoroutine(CheckFinishToolLuosidao());
	}

    public void OnFinishWireLink(Transform target) {
        if (bulbOK.activeSelf) return;

        bulbOK.SetActive(true);
        bulbBad.SetActive(false);

        Vector3 pos = (null != target)? target.position: bulbOK.transform.position;
        GamePageManager.PlayParticle(EGameParticle.TOGETHER, pos);

        StartCoroutine(CheckFinishToolLuosidao());
	}

    /// <summary>
    /// The screwdriver is done only when both camera and bulb are fixed; whichever finishes second
    /// triggers it one second later.
    /// </summary>
    IEnumerator CheckFinishToolLuosidao() {
        yield return new WaitForSeconds(0f);

        if (cameraOK.activeSelf && bulbOK.activeSelf) {
            yield return new WaitForSeconds(1f);
            uiController.SetToolDone("ToolLuoSiDao");
		}
    }

    // Drag
    public void OnHoverToolZhenxian(CollisionTriggerTool tool) {
        AudioManager.Instance.PlaySoundEffect("lv3/6");

		tool.enabled = false;
        tool.SetDragEnable(false);

        // Start Drag with ZhenXian
        Sequence seq = DOTween.Sequence();
        Transform parent = tool.currentCollider.transform;

        string soundPath = "effect/sewing";
        seq.AppendCallback(() => {
            AudioManager.Instance.PlayMusic(soundPath);
        });

        if (parent.childCount >= 4) {
            seq.Append(tool.drager.dragTarget.DOMove(parent.GetChild(0).position, 0.25f));
            seq.Append(tool.drager.dragTarget.DOMove(parent.GetChild(1).position, 0.25f));
            seq.Append(tool.drager.dragTarget.DOMove(parent.GetChild(2).position, 0.25f));
            seq.Append(tool.drager.dragTarget.DOMove(parent.GetChild(3).position, 0.25f));
        }

        seq.AppendCallback(() => {
            AudioManager.Instance.StopMusicByPath(soundPath);
        });

        seq.Play();

        // Input stays blocked from here until OnComplete sends the tool back and enables it again.
        BlockLayer.Show("BlockLayer2");


        seq.OnComplete(() => {
            tool.drager.OnTweenOverAction -= OnToolZhenxianBack;
            tool.drager.OnTweenOverAction += OnToolZhenxianBack;
            tool.drager.BackPosition();

            tool.SetDragEnable(true);
            tool.enabled = true;

            BlockLayer.Remove();
        });
    }

    void OnToolZhenxianBack(UGUIDrag drager) {
        drager.OnTweenOverAction -= OnToolZhenxianBack;

        // Uses the collider the tool is still touching to place the bag popup.
        Collider2D col = drager.GetComponent<CollisionTriggerTool>().currentCollider;
        BasePopUp.Show<FixBagPopupController>("FixBagPopup", col.transform);
    }

    public void OnFinishToolZhenxian(Transform scaleCenter) {
        // The bagOK check makes the fix happen only once; ToolZhenXian is marked done 1 s later.
        if (!bagOK.activeSelf) {
            AudioManager.Instance.PlaySoundEffect("lv3/7");

            bagOK.SetActive(true);
            bagBad.SetActive(false);
            GamePageManager.PlayParticle(EGameParticle.TOGETHER, bagOK.transform.position);

            StartCoroutine(ToolZhenxianDone());
        }
    }

    IEnumerator ToolZhenxianDone () {
        yield return new WaitForSeconds(1f);

        uiController.SetToolDone("ToolZhenXian");
    }
    #endregion
}
