/*
 * Story-board popup that adds its background and text images to the base preload list, shows them
 * once loaded, plays a sound and closes itself when soundTime has passed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class StoryBoardPopup : BasePopUp {

	public RawImage bg;
	public RawImage txtInfo;

	[HideInInspector]
	public string bgUrl;

	[HideInInspector]
	public string txtInfoUrl;
	
	[HideInInspector]
	public string sound;

	[HideInInspector]
	public float soundTime;

	protected override IEnumerator Start() {
		// The URLs must already be set when Start runs, as ShowStoyBoard does right after creating
		// the popup.
		var pagers = new List<BasePageManager.Asset>(preLoadTextures);
		BasePageManager.Asset a = new BasePageManager.Asset();
		a.path = bgUrl;
		a.type = BasePageManager.AssetType.Texture2D;
		pagers.Add(a);

		a = new BasePageManager.Asset();
		a.path = txtInfoUrl;
		a.type = BasePageManager.AssetType.Texture2D;
		pagers.Add(a);

		preLoadTextures = pagers.ToArray();

		return base.Start();
	}

	protected override void OnStart()
	{
		// The background is optional, but the text texture must have loaded or the dictionary
		// lookup throws.
		if(loadedTexture2D.ContainsKey(bgUrl))
			bg.texture = loadedTexture2D[bgUrl];
		txtInfo.texture = loadedTexture2D[txtInfoUrl];

		txtInfo.SetNativeSize();
		base.OnStart();
	}

	protected override void OnShow()
	{
		base.OnShow();

		AudioManager.Instance.PlayMusic(sound, 1f, false,false);
		Invoke("Close", soundTime);
	}

	public static StoryBoardPopup ShowStoyBoard(string bgurl, string txtInfoUrl, string sounds, float soundTime)
	{
		var con = BasePopUp.Show<StoryBoardPopup>("StoryBoardPopup");
		con.bgUrl       = bgurl;
		con.txtInfoUrl  = txtInfoUrl;
		con.sound       = sounds;
		con.soundTime   = soundTime;
		return con;
	}

	public override void Close()
	{
		// Stops a pending timed Close so a manual close is not followed by a second one.
		CancelInvoke("Close");
		base.Close();
		AudioManager.Instance.StopMusicByPath(sound);
	}
}
