/*
 * Drives the UI during the view phase. On the first entry it shows the bench, and it steps in the
 * menu when the story did not. Once every tool is done it bounces the Next button. It ends the
 * view with a fade into MatchPKManager.OnViewEnd, after either the model stage or the match stage.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using GalneTor;

public class MatchPKUIController : BaseLayerWidget {
    MatchPKManager Manager;
    MatchPKViewController viewController;

    [Space]
    public ActionKit kitNext;
    public ActionKit kitDone;

    // Use this for initialization
    void Start()
    {
        Manager = MatchPKManager.Instance;
        viewController = Manager.viewController;
    }

    public override void OnEnter()
    {
        StartCoroutine(StartGameUI());
    }

    public override void OnExit()
    {
		
    }

	IEnumerator StartGameUI()
	{
        // Waits one frame before reading the view's state.
        yield return new WaitForSeconds(0f);
       
        // The bench is shown only in the NONE state, that is, the first view entry.
        if (viewController.eState == MatchPKViewController.EMatchPKState.NONE)
        {
            yield return new WaitForSeconds(0.5f);
            
            layerBench.SetActive(true);
            BenchKit benchKit = layerBench.GetComponent<BenchKit>();
            benchKit.ShowUI();
        }

        // Steps the menu in here only when the story did not already do it.
        if(!Manager.showMenuInStoryView || GameKit.DEBUG.NO_STORY)
        {
            menuKit.StartItemStepIn(1.5f);
        }
    }

    public override void OnClickSidebarDone()
    {
		base.OnClickSidebarDone();
    }

    public override void OnToolAllDone(bool allDone)
    {
        if(allDone)
        {
            kitNext.MoveIn(0f, () => {
                // Loops -1 with Yoyo, so the button jumps until its tween is killed.
                kitNext.transform.DOLocalJump(kitNext.transform.localPosition, 15, 1, 0.5f).SetLoops(-1, LoopType.Yoyo);
            });
        }
    }

    public void OnClickBtnNext()
    {
        StartCoroutine(ShowLayerPingShen());
    }

    IEnumerator ShowLayerPingShen()
    {
        HideBench();

        // The looping jump tween is killed before the position reset so it can't move the button
        // again.
        kitNext.transform.DOKill(); 
        kitNext.ResetPosition();
        kitNext.MoveOut();

        yield return new WaitForSeconds(1f);

        BlockLayer.TransitionFade(Color.black, () => {
            // After the fade, the model layer is hidden. Manager.OnViewEnd then chooses between
            // story and level end from storyController.nextStep.
            viewController.layerMatchPKModel.SetActive(false);
            Manager.OnViewEnd();
        });
    }

    public void OnMatchPKDone()
    {
        BlockLayer.TransitionFade(Color.black, () => {
            viewController.layerMatchPKPanel.SetActive(false);
            Manager.OnViewEnd();
        });
    }

    public override void UnlockAllSidebarTool()
    {
        base.UnlockAllSidebarTool();
    }

    public override void UnlockAllBenchTool()
    {
        base.UnlockAllBenchTool();
    }
}
