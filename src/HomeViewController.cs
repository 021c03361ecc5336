/*
 * Plays the home scene's Spine intro when the manager calls OnEnter. After a default 0.5s delay
 * the model animation starts once on track 0, and a second later the title animation follows.
 */
using GalneTor;
using Spine.Unity;
using UnityEngine;
using System.Collections;

public class HomeViewController : BaseView
{
    private HomeManager Manager;

    [Space]
    public SkeletonAnimation animModel;
    public SkeletonAnimation animTitle;
    public GameObject       layerModel;//model集合层布局..

    private Spine.AnimationState stateModel;
    private Spine.AnimationState stateTitle;

    // Use this for initialization
    void Start()
    {
        Manager = HomeManager.Instance;
    }


    #region methods


    public void OnEnter()
    {
        StartCoroutine(StartStepIn());
    }

    public void OnExit()
    {
    }

    private IEnumerator StartStepIn(float delay = 0.5F)
    {
        yield return new WaitForSeconds(delay);

        // Both animations are set with loop false, so each plays once; calling OnEnter again
        // replaces whatever is on track 0 and starts it over.
        stateModel = animModel.state;
        stateTitle = animTitle.state;

        //modle  spine 1
        stateModel.SetAnimation(0, "animation", false);

        yield return new WaitForSeconds(1);

        //title  spine 2
        stateTitle.SetAnimation(0, "animation", false);

        yield return new WaitForSeconds(0.2f);
    }



    #region btn callback

    public void OnClickTitle()
    {
    }

    #endregion


    #endregion
}
