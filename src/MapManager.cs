/*
 * Runs the map scene. Awake publishes the static Instance, Init readies both controllers, and
 * removing the loading screen shows the UI and plays the map entrance animation, sometimes only
 * after a rating popup.
 */
using GalneTor;
using UnityEngine;

public class MapManager : GamePageManager
{
    public static MapManager Instance = null;
    [Space]
    public MapViewController viewController;
    public MapUIController uiController;

    void Awake()
    {
        Instance = this;
    }

    protected override void Init()
    {
        viewController.Init();
        uiController.Init();
    }

    protected override void OnLoadingRemoved()
    {
        if (GameKit.DEBUG.BUILD_RAW_APK == false)
        ModuleManager.Instance.EnterModule(GameKit.STUDIONAME + "map");

        uiController.StartCoroutine(uiController.ShowUI());
        int count = UnlockManager.instance.GetLvCompleteCount();
        // With 3 or 6 completed levels and rating not yet used, the animation waits for the popup
        // to close; with 0 or 4 it plays at once.
        if(count > 0 && count % 3 == 0 && UnlockManager.instance.GetRateused() == false)
        {
                    var popup = RateUsPopUp.Show<RateUsPopUp>("RateUsPopUp");
                    popup.onCloseEvent.AddListener(()=>{
                       viewController.StartCoroutine(viewController.ShowAnim()); 
                    });
        }
        else
        viewController.StartCoroutine(viewController.ShowAnim());
    }

}
