/*
 * Drives the game-view UI. When entered, it shows the bench and its tools. When every tool of the
 * first bench reports done, it hides the bench and tells BusyDayManager that the view has ended.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using GalneTor;

public class BusyDayUIController : BaseLayerWidget {
    private BusyDayManager  Manager;

    // Use this for initialization
    void Start () {
        Manager = BusyDayManager.Instance;
    }

    #region [Init/Exit]
    public override void OnEnter() {
        StartCoroutine(StartGameUI());
    }

    public override void OnExit() {
    }

    IEnumerator StartGameUI() {
        yield return new WaitForSeconds(0f);

        layerBench.SetActive(true);
        var benchKit = layerBench.GetComponent<BenchKit>();
        benchKit.ShowUI();

        // Steps the menu in when the story view did not show it, or when debug skips the story so
        // the story view never runs.
        if(!Manager.showMenuInStoryView || GameKit.DEBUG.NO_STORY)
            menuKit.StartItemStepIn(1.5f);
    }
    #endregion

    #region -----------------------------------------
    public override void OnClickSidebarDone() {
        base.OnClickSidebarDone();
    }

    public override void OnToolAllDone(bool allDone) {
        if (allDone) {
            // Benches are told apart by GameObject name, and only the first bench's completion
            // ends the view.
            if (layerBench.name == "LayerBench") {
                StartCoroutine(OnFinishBenchFirst());

            } else if(layerBench.name == "BenchSecond") {
            }
        }
    }

    IEnumerator OnFinishBenchFirst() {
        // Input is blocked for the half-second bench hide, so no tool can be used during the
        // transition.
        BlockLayer.Show("BlockLayer2");
        yield return new WaitForSeconds(0f);

        HideBench();
        yield return new WaitForSeconds(0.5f);
        BlockLayer.Remove();

        Manager.OnViewEnd();
    }
    #endregion

    #region -----------------------------------------
    public override void UnlockAllSidebarTool() {
        base.UnlockAllSidebarTool();
    }

    public override void UnlockAllBenchTool() {
        base.UnlockAllBenchTool();
    }
    #endregion
}
