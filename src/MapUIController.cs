/*
 * Handles menu clicks for the map scene: RESET goes to the map view controller through the
 * MapManager singleton, and the more-games button goes to the menu kit.
 */
using System.Collections;
using UnityEngine;
using GalneTor;

public class MapUIController : MonoBehaviour
{
    public MenuKit menuKit;
    
    void Awake()
    {
        // Removing before adding means the handler is registered only once.
        menuKit.clickItemHandler -= OnClickMenuItem;
        menuKit.clickItemHandler += OnClickMenuItem;
    }

    public void Init()
    {
      
    }

    public IEnumerator ShowUI()
    {
        yield return new WaitForSeconds(0.1f);
    }

    void OnClickMenuItem(GalneTor.MenuType type)
    {
        switch (type)
        {
            case MenuType.RESET:
                MapManager.Instance.viewController.OnClickResetMenuItem();
                break;
        }
    }

    public void OnClickMoregame()
    {
        Debug.Log("CCC");
        menuKit.OnClickItem(MenuType.MOREGAME);
    }
}
