/*
 * Button handlers: home loads SceneHome, the map button asks for confirmation before loading
 * SceneMap, and the store opens the purchase popup.
 */
using UnityEngine;
public class CommUIButtonController : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
    }

    public void OnClickHomeButton()
    {
        Loading.Create("SceneHome", 1f);
    }
    public void OnClickMapButton()
    {
        var confirmPop = ConfirmPopUpController.CreateAlert();
        confirmPop.Show(string.Empty, flag =>
        {
            if (flag)
                Loading.Create("SceneMap", 0f);
        });
    }
    public void OnClickStore()
    {
        IapPopUp.Show<IapPopUp>("IapPopUp", null);
    }
}
