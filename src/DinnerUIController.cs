using UnityEngine;
using System.Collections;
using DG.Tweening;
using GalneTor;

/*
 * To unlock the first sidebar tool, please call "UnlockSidebarTool()" function or "UnlockAllSidebarTool()".
 * To unlock the first layer's benches, please call "UnlockBench()" function or "UnlockAllBenchTool()".
 * 
 */
public class DinnerUIController : BaseLayerWidget
{
	private DinnerManager Manager;

	void Start()
    {
		Manager = DinnerManager.Instance;
	}

	#region Overwrite BaseLayerWidget's public function
	public override void OnEnter()
	{
		StartCoroutine (StartGameUI ());
	}

	public override void OnExit()
	{
	}
	#endregion

	private IEnumerator StartGameUI()
	{
        yield return new WaitForSeconds(0f);
        layerBench.SetActive(true);
		BenchKit benchKit = layerBench.GetComponent<BenchKit>();
		benchKit.ShowUI();

        if (!Manager.showMenuInStoryView || GalneTor.GameKit.DEBUG.NO_STORY)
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
        if (allDone)
        {
            if (layerBench.name == "LayerBench")
            {
                StartCoroutine(OnFinishBenchFirst());
            }
            else if (layerBench.name == "BenchSecond")
            {
            }
        }
	}


    
    /*
	 * To show the addition items after finishing first bench
	 * 
	 * Showing Blank Layer is necessary.
	 */
	private IEnumerator OnFinishBenchFirst()
	{
        BlockLayer.Show("BlockLayer2");
        yield return new WaitForSeconds(0f);
        HideBench();

        yield return new WaitForSeconds(0.5f);

		BlockLayer.Remove ();

        Manager.OnViewEnd();
	}

	#region Implement BaseLayerWidget's abstract function
	/*
	 *  Unlock all sidebar tools
	 *  
	 *  If you have things locked by default in SidebarTool or ToolWrapper, please override this function.
	 */
	public override void UnlockAllSidebarTool()
	{
		base.UnlockAllSidebarTool ();
	}

	/*
	 *  Unlock all bench tools
	 *  
	 *  If you have things locked by default in BenchTool or ToolWrapper of bench, please override this function.
	 */
	public override void UnlockAllBenchTool()
	{
		base.UnlockAllBenchTool ();
	}
	#endregion
}
