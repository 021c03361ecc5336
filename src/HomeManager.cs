/*
 * Runs the home scene. Awake puts the component in the static Instance, and both controllers read
 * it in their Start. When the loading screen is removed, it enters the home module and starts both
 * entry sequences. OnSceneEnd begins loading the story scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class HomeManager : GamePageManager
{
    public static HomeManager Instance;

    [Space]
    public HomeUIController uiController;
    public HomeViewController viewController;

 

    void Awake()
    {
        Instance = this;
    }

    protected override void Init()
    {

    }

    protected override void OnLoadingRemoved()
    {
		
		// Module entry is skipped for raw APK debug builds; the flag passed is true while ads have
		// not been removed by purchase.
		if (!GalneTor.GameKit.DEBUG.BUILD_RAW_APK) 
        {
            ModuleManager.Instance.EnterModule(GalneTor.GameKit.STUDIONAME + "home", !PluginManager.Instance.IsAdRemovedByIAP);
        }

        OnSceneStart();
    }


    public void OnSceneStart()
    {
        uiController.OnEnter();
        viewController.OnEnter();
    }

    public void OnSceneEnd()
    {
        Loading loading = Loading.Create("SceneStory", 2f);
        loading.nextDelay = 0;
    }

    void Update()
    {
        // Escape is ignored during loading and while a confirm popup already exists, so repeated
        // presses open a single dialog; the game quits only on a true answer.
        if (Loading.current == null)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
               

                if (ConfirmPopUpController.instance == null)
                {
                    ConfirmPopUpController confirm = ConfirmPopUpController.CreateAlert();

                    confirm.Show("Are you sure you want to quit this game?", (result) =>
                    {
                        if (result)
                        {
                            PluginManager.Instance.QuitGame();
                        }
                    });
                }
            }
        }
    }
}
