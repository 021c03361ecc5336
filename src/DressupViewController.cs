/*
 * Holds the model being dressed and reacts to hover callbacks from the drag tools. Each tool
 * handler changes the model and then reports completion to DressupUIController.SetToolDone under
 * the tool's name. The changes are fading Mabu spots, stepping through hair sprites, swapping in
 * dress and shoe clones, and toggling the bag. Completion is reported either after a delay or when
 * the dragged tool has tweened back. The UI controller calls OnToolAllDone at the end to hide the
 * model background and move the model out.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;
using GalneTor;

public class DressupViewController : BaseView
{
    private DressupManager Manager;
	private DressupUIController uiController;

    [Space(10)]
    public GameObject viewPanel;
    public GameObject layerModel;
	public SpriteRenderer spBackground;
    public SpriteRenderer spModelBackground;

    [Space(10)]
	[Header("头发部分")]
    public Transform[] hairs;

	/// <summary>
	/// Hover calls counted toward the next hair change; reset to 0 every 150 calls.
	/// </summary>
	private int m_hoverHairTick;
	/// <summary>
	/// Index into hairs of the hair sprite now shown; it starts at 0.
	/// </summary>
	private int m_hairShowIndex;

	//换裙子
	[Space(10)]
	public SpriteRenderer dressDefault;
	public SpriteRenderer dressClone;

	//换鞋子
	public SpriteRenderer shoeDefault;
    public SpriteRenderer shoeClone;

    //拿包
    public GameObject bagDefault;

    /// <summary>
    /// Makes the entry sound and model background happen only on the first OnEnter.
    /// </summary>
    private bool effectEnterPlayed;

	void Start()
	{
		viewPanel.SetActive(false);
		layerModel.SetActive(false);

		Manager = DressupManager.Instance;
		uiController = Manager.uiController;
	}

	//-------------------------------------------------

	public void OnEnter()
	{
		viewPanel.SetActive(true);
		layerModel.SetActive(true);

		// Without an ActionKit on layerModel there is no move-in and no entry effect.
		ActionKit action = layerModel.GetComponent<ActionKit>();
		if (null != action) {
			action.MoveIn(0f, () => {
                if (!effectEnterPlayed) {
                    effectEnterPlayed = true;
                    AudioManager.Instance.PlaySoundEffect("lv4/1");
                    spModelBackground.gameObject.SetActive(true);
                }
			});
		}
	}

	public void OnExit()
	{
		viewPanel.SetActive(false);
		layerModel.SetActive(false);
	}

   	//-------------------------------------------------

    int countMabu;
    /// <summary>
    /// Each call fades the sprite under the tool by 0.05 alpha. From full alpha, the nineteenth
    /// call brings it to 0.05, below 0.06, and the spot is then cleared and counted in countMabu.
    /// </summary>
    public void OnHoverToolMabu(CollisionTriggerTool tool)
    {
        SpriteRenderer sp = tool.currentCollider.GetComponent<SpriteRenderer>();
        Color color = sp.color;
        color.a -= 0.05f;
        sp.color = color;

        if (sp.color.a < 0.06f) {
    		countMabu++;
    		// Removing the collider stops further hover hits on a spot already cleared.
    		GameObject.DestroyImmediate(tool.currentCollider);
            sp.gameObject.SetActive(false);

            color.a = 0f;
            sp.color = color;

			// Removing before adding keeps a single subscription when several spots clear during
			// one drag.
			tool.drager.OnTweenOverAction -= OnToolMabuBack;
			tool.drager.OnTweenOverAction += OnToolMabuBack;

            tool.startDragVoicePath = null;

            GamePageManager.PlayParticle(EGameParticle.TOGETHER, sp.transform.position);

            // The sound plays only when the second spot clears.
            if (countMabu == 2) {
                AudioManager.Instance.PlaySoundEffect("lv4/2");
            }
        }
    }

    void OnToolMabuBack(UGUIDrag drager)
    {
		drager.OnTweenOverAction -= OnToolMabuBack;

        // The towel counts as done only if the tool returns with exactly three spots cleared; an
        // earlier return just drops the subscription.
        if (countMabu == 3) {
            uiController.SetToolDone("ToolTowel");
        }
    }

    //-------------------------------------------------

	public void OnHoverHair(CollisionTriggerTool tool)
	{
		// Stops once the last hair sprite is showing.
		if (m_hairShowIndex < hairs.Length - 1) {
		} else {
			return;
		}

		if (m_hoverHairTick > 150) {
			return;
		}

		// Every 150 hover calls advance one hair. With three hairs, the last one shows after 300
		// calls, and later calls return at the guard above.
		m_hoverHairTick++;
		if (m_hoverHairTick == 150)
		{
			m_hairShowIndex++;
			m_hoverHairTick = 0;

			if (m_hairShowIndex <= hairs.Length -1 )
			{
				GamePageManager.PlayParticle(EGameParticle.QUANPINGSMALL, hairs[0].transform.position);

				hairs[m_hairShowIndex - 1].gameObject.SetActive(false);
				hairs[m_hairShowIndex].gameObject.SetActive(true);

                // On reaching the last hair, completion waits until the tool has tweened back.
                if (m_hairShowIndex == hairs.Length - 1) {
                    tool.drager.OnTweenOverAction -= OnToolHairBack;
                    tool.drager.OnTweenOverAction += OnToolHairBack;

                    tool.startDragVoicePath = null;
                }
			}
		}
	}

    void OnToolHairBack(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= OnToolHairBack;

        uiController.SetToolDone("ToolHair");
    }

	//-------------------------------------------------

	public void OnHoverDress(CollisionTriggerTool tool)
	{
        uiController.HideHandTip();

        // Disables and returns the tool so the dress is applied only once.
        tool.enabled = false;
        tool.SetDragEnable(false);
        tool.drager.BackPosition();
        
        AudioManager.Instance.PlaySoundEffect("UI/button");
        
		dressDefault.gameObject.SetActive(false);
		dressClone.gameObject.SetActive(true);

		// The clone scales to 1 and moves to (0,0,-1) at the same time over 0.5 s; the tool is
		// marked done 1 s after that.
		Sequence action = DOTween.Sequence();
		action.Append(dressClone.transform.DOScale(1f, 0.5f));
		action.Join(dressClone.transform.DOLocalMove(new Vector3(0f, 0f, -1f), 0.5f));
		action.OnComplete(() => {
            
			GamePageManager.PlayParticle(EGameParticle.TOGETHER, dressDefault.transform.position);

            StartCoroutine(OnDressToolFinish());
		});
		action.Play();
    }

    void OnDressToolBack(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= OnDressToolBack;
    }

    IEnumerator OnDressToolFinish()
    {
        yield return new WaitForSeconds(1f);

        uiController.SetToolDone("ToolDress");
    }

	//-------------------------------------------------

	public void OnHoverShoe(CollisionTriggerTool tool)
	{
		// Same flow as OnHoverDress, applied to the shoe sprites and the "ToolShoe" name.
		Manager.uiController.HideHandTip();

        tool.enabled = false;
        tool.SetDragEnable(false);
        tool.drager.BackPosition();

		AudioManager.Instance.PlaySoundEffect("UI/button");

		shoeDefault.gameObject.SetActive(false);
        shoeClone.gameObject.SetActive(true);

		Sequence action = DOTween.Sequence();
		action.Append(shoeClone.transform.DOScale(1f, 0.5f));
		action.Join(shoeClone.transform.DOLocalMove(new Vector3(0f, 0f, -1f), 0.5f));
		action.OnComplete(() => {
			GamePageManager.PlayParticle(EGameParticle.TOGETHER, shoeDefault.transform.position);

            StartCoroutine(OnShoeToolFinish());
		});
		action.Play();
	}

	void OnShoeToolBack(UGUIDrag drager)
	{
		drager.OnTweenOverAction -= OnShoeToolBack;
	}

    IEnumerator OnShoeToolFinish()
    {
		yield return new WaitForSeconds(1f);

        uiController.SetToolDone("ToolShoe");
    }

    //-------------------------------------------------

    public void OnUpdateBagActive()
    {
        // Each call flips the bag; calls made before ToolBag is done start the 1 s completion.
        bagDefault.SetActive(!bagDefault.activeSelf);

        if (!uiController.IsToolDone("ToolBag")) {
            StartCoroutine(OnFinishToolBag());
        }
    }

    IEnumerator OnFinishToolBag()
    {
        yield return new WaitForSeconds(1f);
        uiController.SetToolDone("ToolBag");
    }

    //-------------------------------------------------

    public void OnToolAllDone()
    {
        // Called from DressupUIController.OnFinishBenchFirst, 0.5 s after the bench is hidden.
        spModelBackground.gameObject.SetActive(false);
        layerModel.GetComponent<ActionKit>().MoveOut();
    }
}
