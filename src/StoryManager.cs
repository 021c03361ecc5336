/*
 * Story scene manager: Awake publishes the static Instance that the view controller reads, and
 * removing the loading screen enters both controllers.
 */
using UnityEngine;
using GalneTor;

public class StoryManager : GamePageManager
{
    [Space]
    [Header("[Scene Manager]")]
    public StoryViewController viewController;
    public StoryUIController uiController;

    public static StoryManager Instance = null;

    void Awake()
    {
        Instance = this;
    }

    protected override void Init()
    {

    }

    protected override void OnLoadingRemoved()
    {
        viewController.OnEnter();
        uiController.OnEnter();
    }
}
