/*
 * Zooms and pans the model for each stage by passing a fixed scale and position to
 * ActionKit.RunSpawn, always over 0.5 s. Start caches the ActionKit, waits one frame and, in the
 * editor only, applies the preset that matches state.
 */
using UnityEngine;
using System.Collections;
using GalneTor;
using DG.Tweening;

public class MakeupModel : MonoBehaviour {

	public enum ModelState
	{
		/// <summary>
		/// With NONE, Start applies no preset.
		/// </summary>
		NONE,
		MAKEUP,
		DRESSUP
	}

	public ModelState state = ModelState.NONE;
	public GameObject spBackground;

	private ActionKit kitModel;

	// Use this for initialization
	IEnumerator Start () {
		kitModel = GetComponent<ActionKit>();
		// 等待一帧
		yield return new WaitForEndOfFrame();

		// 编辑器开启时，根据播放的场景调整比例
		if (GameKit.isEdior) {
			switch(state)
			{
			case ModelState.MAKEUP:
				SwitchToModelMakeup();
				break;
			case ModelState.DRESSUP:
				SwitchToModelDressup();
				break;
			}
		}
	}

	public void SwitchToModelMakeup()
	{
		float toScale = 3f;
		Vector2 toPos = new Vector2(-3.77f, -41.7f);
		kitModel.RunSpawn(toScale, toPos, 0.5f, true);
	}

	public void SwitchToModelDressup()
	{
		float toScale = 0.95f;
		Vector2 toPos = new Vector2(-1f, -10.5f);
		// The background is switched on only after the zoom-out finishes, and only if one is
		// assigned.
		kitModel.RunSpawn(toScale, toPos, 0.5f, true, ()=>{
			if(null != spBackground)spBackground.SetActive(true);
		});
	}

	public void SwitchToModelHair()
	{
		float toScale = 1.8f;
		Vector2 toPos = new Vector2(-2.3f, -24.45f);
		kitModel.RunSpawn(toScale, toPos, 0.5f, true);
	}

	public void SwitchToModelBody()
	{
		float toScale = 2f;
		Vector2 toPos = new Vector2(-2f, -26.5f);
		kitModel.RunSpawn(toScale, toPos, 0.5f, true);
	}

	/// <summary>
	/// Uses the same timing as the presets but takes the target scale and position from the caller.
	/// </summary>
	public void SwitchToModel(float scale, Vector2 toPos){
		kitModel.RunSpawn(scale, toPos, 0.5f, true);
	}
}
