/*
 * Runs the bench phase of the makeup level using two benches. In the editor, Start picks the
 * active bench from the model's state. OnEnter waits 1 s, shows that bench's UI and, if the story
 * did not already do so, steps the menu in. When every tool on a bench is done, the first bench
 * leads to the second bench with a dress-up zoom, and the second bench ends the view through
 * Manager.OnViewEnd.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using GalneTor;

public class MakeupUIController : BaseLayerWidget {

	[Space]
	public GameObject benchFirst;
	public GameObject benchSecond;
	public MakeupModel layerModel;

	MakeupManager Manager;

	void Start () {
		Manager = MakeupManager.Instance;


		// 编辑器开启
		if (GameKit.isEdior) {
			// Outside the editor, or with state NONE, layerBench keeps the value it already has.
			switch(Manager.modelController.state)
			{
			case MakeupModel.ModelState.MAKEUP:
				layerBench = benchFirst;
				break;
			case MakeupModel.ModelState.DRESSUP:
				layerBench = benchSecond;
				break;
			default: break;
			}
		}
	}

	public override void OnEnter(){
		StartCoroutine(StartGameUI());
	}

	public override void OnExit(){
	}

	IEnumerator StartGameUI(){
		yield return new WaitForSeconds(1f);
		layerBench.SetActive(true);
		BenchKit benchKit = layerBench.GetComponent<BenchKit>();
		benchKit.ShowUI();

		// The menu steps in here only if the story view did not show it, or if the story was
		// skipped.
		if (!Manager.showMenuInStoryView|| GameKit.DEBUG.NO_STORY) {
			menuKit.StartItemStepIn (1.5f);
		}
	}

	public override void OnClickSidebarDone(){
		base.OnClickSidebarDone ();
	}

	public override void OnToolAllDone(bool allDone){
		if(allDone){
			// The finish path is chosen by the bench GameObject's name, so any name other than
			// these two does nothing.
			if(layerBench.name == "BenchFirst"){
				StartCoroutine(OnFinishBenchFirst());
			}
			else if(layerBench.name == "BenchSecond"){
				StartCoroutine(OnFinishBenchSecond());
			}
		}
	}

	IEnumerator OnFinishBenchFirst(){
		// Input is blocked for 1.5 s in total while the bench and the model zoom change.
		BlockLayer.Show("BlockLayer2");
		yield return new WaitForSeconds(1);

		// 切换操作阶段，和切换场景
		ChangeToBench(benchSecond);
		layerModel.SwitchToModelDressup();

		yield return new WaitForSeconds(0.5f);
		BlockLayer.Remove();
	}

	IEnumerator OnFinishBenchSecond(){
		BlockLayer.Show("BlockLayer2");
		yield return new WaitForSeconds(2);
		BlockLayer.Remove();

		Manager.OnViewEnd();
	}

	public override void UnlockAllSidebarTool(){
		base.UnlockAllSidebarTool();
	}
	/// <summary>
	/// Unlocks the tools on both benches, whichever one is active.
	/// </summary>
	public override void UnlockAllBenchTool(){
		UnlockBenchTool(benchFirst.transform);
		UnlockBenchTool(benchSecond.transform);
	}
}
