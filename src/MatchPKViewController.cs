/*
 * Shows the view phase's layers: model, vote, match panel, result countdown and ranking popup.
 * OnEnter picks one from eState, which the story controller sets between steps. The flows chain by
 * coroutine: the vote layer moves on to the match panel, and the result countdown opens the
 * ranking popup. OnFinishRanking hands control back to MatchPKManager.OnViewEnd.
 */
using GalneTor;
using UnityEngine;
using System.Collections;

public class MatchPKViewController : BaseView
{
	/// <summary>
	/// Read by OnEnter. NONE and any value without its own case open the model layer.
	/// </summary>
	public enum EMatchPKState
	{
		NONE = 0,
		PINGSHEN = 1,
		MATCHPK = 2,
		RESULT = 3,
		RANKING = 4
	}

	MatchPKManager Manager;
    MatchPKUIController uiController;
    
	[Space]
    public GameObject viewPanel;
    
    [Space]
    public GameObject layerPingShen;
    public GameObject layerMatchPKPanel;
    public GameObject layerMatchPKModel;
    public GameObject spBackground;
    public GameObject layerMatchPK;
    public ActionKit labelVote;
    public ActionKit labelResult;
    public ActionKit[] numResult;

    private  int playIndex;

    private  int selectIndex;

    public EMatchPKState eState = EMatchPKState.NONE;
	// Use this for initialization
	void Start ()
    {
        Manager = MatchPKManager.Instance;
        uiController = Manager.uiController;

        viewPanel.SetActive(false);
        // In the editor the inspector value of eState is kept. Elsewhere it always starts at NONE.
        if (!GameKit.isEdior) eState = EMatchPKState.NONE;
    }

    public void OnEnter()
    {
        viewPanel.SetActive(true);
        spBackground.SetActive(true);
        // layerMatchPK is hidden on every entry, and only the RANKING case turns it back on.
        layerMatchPK.SetActive(false);

        switch(eState)
        {
	        case EMatchPKState.PINGSHEN:{
					SwitchToLayerPingShen();
					break;
		        }
	        case EMatchPKState.MATCHPK:{
					// The match state hides the background that was just shown above.
					spBackground.SetActive(false);
					SwitchToLayerMatchPK();
					break;
		        }
	        case EMatchPKState.RESULT:{
					SwitchToLayerResult();
					break;
		        }
	        case EMatchPKState.RANKING:{
					layerMatchPK.SetActive(true);
					OnShowLayerRanking();
					break;
		        }
	        default:{
					SwitchToLayerModel();
					break;
				}
        }
    }

    public void OnExit()
    {
        viewPanel.SetActive(false);
    }

	public void SwitchToSidebar(SidebarData data)
    {
		uiController.SwitchToSidebar();
		uiController.ReloadSidebar(data);
    }

    public void SwitchToLayerModel()
    {
        layerMatchPKModel.SetActive(true);
        layerPingShen.SetActive(false);
        layerMatchPKPanel.SetActive(false);
        ActionKit enterKit = layerMatchPKModel.GetComponent<ActionKit>();
        // The sound and move-in happen only when the model layer has an ActionKit.
        if(null != enterKit)
        {
			AudioManager.Instance.PlaySoundEffect("lv5/1");
            enterKit.MoveIn();
        }
    }

    public void SwitchToLayerPingShen()
    {
        layerMatchPKModel.SetActive(false);
        layerPingShen.SetActive(true);

		labelVote.SetActive(true);
        labelResult.SetActive(false);

        StartCoroutine(OnStartLayerPingShen());
    }

	IEnumerator OnStartLayerPingShen()
	{
		labelVote.transform.localScale = Vector3.zero;
		// The vote label scales in after 0.5s, and 3s later the match panel opens, about 3.5s in
		// all.
		yield return new WaitForSeconds(0.5f);
		labelVote.ScaleIn();
		yield return new WaitForSeconds(3f);
		SwitchToLayerMatchPK();
	}

    public void SwitchToLayerMatchPK()
    {
        layerPingShen.SetActive(false);
        layerMatchPKModel.SetActive(false);
        layerMatchPKPanel.SetActive(true);
		MatchPKLayer matchPKLayer = layerMatchPKPanel.GetComponent<MatchPKLayer>();
        matchPKLayer.StartMatchPK();
    }

	IEnumerator OnStartLayerMatchPK()
	{
		MatchPKLayer matchPKLayer = layerMatchPKPanel.GetComponent<MatchPKLayer>();
		matchPKLayer.StartMatchPK();
		yield return new WaitForSeconds(0f);
	}

	public void SwitchToLayerResult()
	{
        layerPingShen.SetActive(false);
        layerMatchPKModel.SetActive(false);
        layerMatchPKPanel.SetActive(false);

        labelVote.SetActive(false);
        labelResult.SetActive(true);

		HideResultNum();
		StartCoroutine(OnStartLayerResult());
	}

	IEnumerator OnStartLayerResult()
	{
		labelResult.transform.localScale = Vector3.zero;
		labelResult.ScaleIn();

		float interval = 1f;
		// Counts down 3, 2, 1 at one-second steps. Then the label scales out, and the code waits
		// its duration before opening the ranking popup.
		for(int i = 3; i > 0; i--)
		{
			yield return new WaitForSeconds(interval);
			ShowResultNum(i);
		}

		yield return new WaitForSeconds(interval);
		labelResult.ScaleOut();
		yield return new WaitForSeconds(labelResult.duration);
		OnShowLayerRanking();
	}

	void ShowResultNum(int num)
	{
		for(int i = 0; i < numResult.Length;i++)
		{
			int index = num - 1;

			ActionKit obj = numResult[i];

			obj.KillAction();

			if(index == i)
			{
				obj.gameObject.SetActive(true);
				obj.transform.localScale = Vector3.zero;
				obj.ScaleIn();
			}
			else
			{
				obj.gameObject.SetActive(false);
			}
		}
	}

	void HideResultNum()
	{
		foreach(var item in numResult)
		{
			item.gameObject.SetActive(false);
			item.ResetState();
		}
	}


	void OnShowLayerRanking()
	{
        layerPingShen.SetActive(false);

		RankingPopupController pop = BasePopUp.Show<RankingPopupController>("LayerRanking");
        // The model layer is cloned under CLONE_MATCHPK_MODEL and given to the popup. RemoveObject
        // is then called for that same key.
        GameObject obj = GameData.Instance.CloneObject(layerMatchPKModel, GalneTor.ModelInfo.CLONE_MATCHPK_MODEL);
        pop.layerModel = obj.transform;
        GameData.Instance.RemoveObject(GalneTor.ModelInfo.CLONE_MATCHPK_MODEL, false);
        MatchPKLayer matchPKLayer = layerMatchPKPanel.GetComponent<MatchPKLayer>();
        // The popup receives the match layer's listPKItem.
        pop.listPKItem = matchPKLayer.listPKItem;
    }

    public void OnFinishRanking()
	{
		// OnViewEnd reads storyController.nextStep. After the win ending it is MAX, so the level
		// completes.
		Manager.OnViewEnd();
	}
}
