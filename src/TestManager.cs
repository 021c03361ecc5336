/*
 * Manager for a test scene. Awake publishes the static Instance that the test view controller
 * reads. Removing the loading screen enters the UI and view controllers, and OnSceneEnd loads
 * another scene.
 */
using UnityEngine;
using GalneTor;

public class TestManager : GamePageManager
{
    public static TestManager Instance = null;

    [Space]
    public TestUIController uiController;
    public TestViewController viewController;

    void Awake()
    {
        Instance = this;
    }

    protected override void Init()
    {
    }

    protected override void OnLoadingRemoved()
    {
        OnSceneStart();
    }

    //============================ Story ==============================
    public void OnStoryStart()
    {

    }

    //============================ Scene ==============================
    public void OnSceneStart()
    {
        uiController.OnEnter();
        viewController.OnEnter();
    }

    public void OnSceneEnd()
    {
        // Created with zero delay; nextDelay is set to 1 on the returned loader afterwards.
        Loading loading = Loading.Create("SceneLevel7", 0f);
        loading.nextDelay = 1f;
    }
}
