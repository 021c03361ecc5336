/*
 * Runs the dress-up bench UI. On entry it shows the bench and steps the menu in when the story
 * view did not. When every tool on the bench named "LayerBench" is done, it shows BlockLayer2 and
 * hides the bench. It then has DressupViewController move the model out, and 2 s later it ends the
 * view through DressupManager.OnViewEnd(true).
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using GalneTor;

public class DressupUIController : BaseLayerWidget
{
    private DressupManager Manager;
    private DressupViewController viewController;

	void Start()
	{
        Manager = DressupManager.Instance;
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
        yield return new WaitForSeconds(0f);
        
        layerBench.SetActive(true);
        BenchKit benchKit = layerBench.GetComponent<BenchKit>();
        benchKit.ShowUI();
		
		if (!Manager.showMenuInStoryView || GalneTor.GameKit.DEBUG.NO_STORY) {
            menuKit.StartItemStepIn(1.5f);
		}
    }

	public override void OnClickSidebarDone()
	{
		base.OnClickSidebarDone();
	}

    public override void OnToolAllDone(bool allDone)
    {
		if (allDone) {
			// Only the bench named "LayerBench" has a finish sequence; "BenchSecond" is matched
			// but does nothing.
			if (layerBench.name == "LayerBench") {
				StartCoroutine(OnFinishBenchFirst());
			} else if (layerBench.name == "BenchSecond") {
			}
		}
    }

	IEnumerator OnFinishBenchFirst()
	{
        BlockLayer.Show("BlockLayer2");

		yield return new WaitForSeconds(0f);

        HideBench();

		yield return new WaitForSeconds(0.5f);

        viewController.OnToolAllDone();

        yield return new WaitForSeconds(2f);

        BlockLayer.Remove();

        Manager.OnViewEnd(true);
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
