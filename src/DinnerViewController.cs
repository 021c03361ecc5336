/*
 * Handles the dinner play view. Drag-and-drop hover handlers reveal target nodes, play particles
 * and send tools back, and each finished step is reported to DinnerUIController through
 * SetToolDone. Return callbacks are attached to the dragger's OnTweenOverAction and remove
 * themselves when they fire, so each runs once per drop. The juice steps share countGuoZhi: the
 * color from the juice popup tints the cup and both juice sprites, two pours are allowed, and the
 * return after the second pour finishes the step. The view also swaps the background between its
 * default and blurred material and drives the phone popup.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using TouchScript.Gestures;
using TouchScript.Gestures.TransformGestures;
using UnityEngine.UI;
using GalneTor;

public class DinnerViewController : BaseView 
{
    private DinnerManager Manager;
    private DinnerUIController uiController;

    [Space(10)]
    public GameObject viewPanel;

    [Space(10)]
    public GameObject toolDahuoji;
    public GameObject toolGuozhi;
    public GameObject toolBeizi;
    public Image toolBeiziColor;
    public ParticleSystem toolBeiziParticle;
    public SpriteRenderer colorGuozhi1;
    public SpriteRenderer colorGuozhi2;

    [Space(10)]
    public SpriteRenderer bgSprite;
    private Material matDefaultBG;
    public Material matGaussBlurBG;

    private int countGuoZhi = 0;
    private bool effectHuapingPlayed = false;

    void Start()
    {
        Manager = DinnerManager.Instance;
        uiController = Manager.uiController;

        // Caches the sprite's starting material so SetDefaultBGMat can restore it after
        // SetGaussBlurBGMat.
        matDefaultBG = bgSprite.material;
    }

    #region Implements base view's public functions 
    public void OnEnter()
    {
        viewPanel.SetActive(true);
    }

    public void OnExit()
    {
        viewPanel.SetActive(false);
    }

    public void SetGaussBlurBGMat()
    {
        bgSprite.material = matGaussBlurBG;
    }

    public void SetDefaultBGMat()
    {
        bgSprite.material = matDefaultBG;
    }
    #endregion

    protected override void OnHoverSidebarNodeHandler(CollisionTriggerTool tool)
    {
        UGUIDrag drager = tool.GetComponent<UGUIDrag>();
        // Only the tool named "ToolHuaping" is handled here; other sidebar tools pass through with
        // no effect.
        if(drager.name == "ToolHuaping")
        {
            if(!effectHuapingPlayed)
            {
                effectHuapingPlayed = true;
            }

            SidebarData data = drager.gameObject.GetComponent<SidebarData>();
            TargetNode node = data.targetNode;
            // The reveal happens once: once the node is active, later hovers do nothing. The node
            // pops in from 1.5 times its scale, so (1,1,1) starts at (1.5,1.5,1.5) and shrinks
            // back over one second, and the dragged tool is hidden.
            if(!node.gameObject.activeSelf)
            {
                node.gameObject.SetActive(true);
                Transform nodeTransform = node.transform;
                Vector3 nodeScale = nodeTransform.localScale;
                nodeTransform.localScale = nodeScale * 1.5f;
                nodeTransform.DOScale(nodeScale, 1.0f);
                tool.gameObject.SetActive(false);

                GamePageManager.PlayParticle(EGameParticle.TOGETHER, nodeTransform.position, "effect/particles");
            }
        }
    }

    protected override void OnSidebarToolBack(UGUIDrag drager)
    {
        SidebarData data = drager.gameObject.GetComponent<SidebarData>();
        SwitchToSidebar(data);
        drager.gameObject.SetActive(true);
    }

    public void SwitchToSidebar(SidebarData data)
    {
        uiController.SwitchToSidebar();
        uiController.ReloadSidebar(data);
    }

    public void OnHoverLazhu(CollisionTriggerTool tool)
    {
        // Dragging is off while the tool is sent back. Removing the handler before adding it keeps
        // it from being subscribed twice on repeated hovers.
        tool.SetDragEnable(false);
        tool.drager.OnTweenOverAction -= OnToolLazhuBack;
        tool.drager.OnTweenOverAction += OnToolLazhuBack;
        tool.drager.BackPosition();
        tool.SetDragEnable(true);

        SidebarData data = tool.gameObject.GetComponent<SidebarData>();
        TargetNode node = data.targetNode;
        if (!node.gameObject.activeSelf)
        {
            node.gameObject.SetActive(true);
            Transform nodeTransform = node.transform;
            Vector3 nodeScale = nodeTransform.localScale;
            nodeTransform.localScale = nodeScale * 1.5f;
            nodeTransform.DOScale(nodeScale, 1.0f);
            tool.gameObject.SetActive(false);
            GamePageManager.PlayParticle(EGameParticle.TOGETHER, nodeTransform.position);
        }
    }

    private void OnToolLazhuBack(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= OnToolLazhuBack;
        drager.gameObject.SetActive(false);
        toolDahuoji.SetActive(true);
        // Shows the lighter and bounces it in place: one 30-unit jump of 0.5 seconds, played
        // twice.
        toolDahuoji.transform.DOLocalJump(toolDahuoji.transform.localPosition, 30f, 1, 0.5f, false).SetLoops(2);
    }

    public void OnHoverDaHuoJi(CollisionTriggerTool tool)
    {
        tool.drager.OnTweenOverAction -= OnToolDaHuoJiBack;
        tool.drager.OnTweenOverAction += OnToolDaHuoJiBack;

        tool.drager.BackPosition();
        SidebarData data = tool.gameObject.GetComponent<SidebarData>();
        TargetNode node = data.targetNode;
        if (!node.gameObject.activeSelf)
        {
            // Unlike the other reveals, this node appears at its normal scale, with a candle
            // sound.
            AudioManager.Instance.PlaySoundEffect ("effect/candle_fire");
            node.gameObject.SetActive(true);
            Transform nodeTransform = node.transform;
            tool.gameObject.SetActive(false);
            GamePageManager.PlayParticle(EGameParticle.TOGETHER, nodeTransform.position);
        }
    }

    private void OnToolDaHuoJiBack(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= OnToolDaHuoJiBack;
        drager.gameObject.SetActive(false);
        toolDahuoji.SetActive(true);
        // The lighter step counts as done only after the dragger has finished its return.
        uiController.SetToolDone("ToolDahuoji");
    }

    public void OnClickGuoZhiTiaoPei(GameObject tool)
    {
        BasePopUp.Show<JuicePopupController>("JuicePopup", tool.transform);
    }

    public void GuoZhiTiaoPeiDone(Color color)
    {
        StartCoroutine(OnGuoZhiTiaoPeiDone(color));
    }

    /// <summary>
    /// Waits one second, then swaps the juice tool for the cup.
    /// </summary>
    private IEnumerator OnGuoZhiTiaoPeiDone(Color color)
    {
        yield return new WaitForSeconds(1f);
        toolGuozhi.SetActive(false);
        toolBeizi.SetActive(true);
        toolBeiziColor.color = color;
        ParticleSystem.MainModule settings = toolBeiziParticle.main;
        settings.startColor = color;
        toolBeizi.transform.DOLocalJump(toolBeizi.transform.localPosition, 30f, 1, 0.5f, false).SetLoops(2);
        // Color is a struct, so zeroing alpha changes only this copy, after the cup and particle
        // already took the opaque color. The juice sprites get the same hue but start invisible,
        // and OnHoverGuozhiAndBeizi fades them in.
        color.a = 0f;
        colorGuozhi1.color = color;
        colorGuozhi2.color = color;
    }

    public void ShowBeiziParticle()
    {
        toolBeiziParticle.gameObject.SetActive(true);
        toolBeiziParticle.Play();
        AudioManager.Instance.PlaySoundEffect ("effect/pouring");
    }

    public void HideBeiziParticle()
    {
        toolBeiziParticle.gameObject.SetActive(false);
        toolBeiziParticle.Stop();
    }

    public void OnHoverGuozhiAndBeizi(CollisionTriggerTool tool)
    {
        // At most two pours are counted; further hovers return at once.
        if(countGuoZhi >= 2)
        {
            return;
        }
        countGuoZhi++;

        tool.enabled = false;
        tool.SetDragEnable(false);
        Transform col = tool.currentCollider.transform;

        // Moves the cup to the target's child 1 while tilting it to 60 degrees over 0.4 seconds.
        // It then starts pouring and fades in the matching juice sprite over 1.5 seconds, then
        // holds for 2 seconds: 2.4 seconds in all, with input blocked until it completes.
        Sequence sequence = DOTween.Sequence();
        sequence.Append(tool.drager.dragTarget.DOMove(col.GetChild(1).position, 0.4f));
        sequence.Join(
            tool.drager.dragTarget.GetComponent<RectTransform>().DOLocalRotate(new Vector3(0f, 0f, 60f), 0.4f)
        );
        sequence.AppendCallback(() => {
            ShowBeiziParticle();
            // A target named "guozhi1" fills the first sprite; any other name fills the second.
            if (col.name == "guozhi1")
            {
                colorGuozhi1.DOFade(1f, 1.5f);
            }
            else
            {
                colorGuozhi2.DOFade(1, 1.5f);
            }
        });

        sequence.AppendInterval(2f);

        sequence.Play();

        BlockLayer.Show("BlockLayer2");
        // The cup is sent back only after the pour finishes, and OnToolBeiziBack runs when that
        // return tween ends.
        sequence.OnComplete(() => {
            HideBeiziParticle();
            tool.drager.OnTweenOverAction -= OnToolBeiziBack;
            tool.drager.OnTweenOverAction += OnToolBeiziBack;
            tool.drager.BackPosition();
            tool.SetDragEnable(true);
            tool.enabled = true;

            BlockLayer.Remove();

            GamePageManager.PlayParticle(EGameParticle.TOGETHER, col.transform.position);
        });

        // Removing the target's collider and its child 2 stops the same glass being poured into
        // again. Unity delays destruction until after the current update, so the next line can
        // still read the collider's transform.
        DestroyObject(tool.currentCollider);
        DestroyObject(tool.currentCollider.transform.GetChild(2).gameObject);
    }

    private void OnToolBeiziBack(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= OnToolBeiziBack;
        // The first return leaves countGuoZhi at 1 and does nothing; the return after the second
        // pour finishes the step.
        if(countGuoZhi == 2)
        {
            StartCoroutine(OnFinishDaoGuozhi());
        }
    }

    private IEnumerator OnFinishDaoGuozhi()
    {
        yield return new WaitForSeconds(.5f);
        // Plays the full-screen particle at the origin before the cup step is marked done.
        GamePageManager.PlayParticle(EGameParticle.QUANPING, Vector3.zero);
        uiController.SetToolDone("ToolBeizi");
    }

    public void OnClickPhone(GameObject tool)
    {
        BasePopUp.Show<PhonePopupController>("PhonePopup", tool.transform);
        // The bench stays hidden while the phone popup is open; OnFinishPhonePopup shows it again.
        uiController.HideBench();
    }

    public void OnFinishPhonePopup()
    {
        uiController.ShowBench();
        StartCoroutine(OnToolShoujiDone());
    }

    private IEnumerator OnToolShoujiDone()
    {
        // Input is blocked for half a second before the phone step is marked done.
        BlockLayer.Show("BlockLayer2");
        yield return new WaitForSeconds(.5f);

        uiController.SetToolDone("ToolShouji");

        BlockLayer.Remove();
    }

}
