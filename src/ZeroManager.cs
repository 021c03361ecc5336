/*
 * Game page manager whose init and loading-removed hooks do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZeroManager : GamePageManager {
	#region OVERRIDE METHOD
	protected override void Init () //first entry
	{
    }

    protected override void OnLoadingRemoved() {
    }
	#endregion
}
