/*
 * Sets up the game at launch, then hands off to the home scene. The Start coroutine caps the frame
 * rate at 60 and turns off multi-touch. It copies the in-app purchase IDs into UnlockManager's
 * static fields, using the iOS set first; on Android it swaps in the Google Play or Amazon set.
 * After a short wait it enters the studio module (unless the raw-APK debug flag is set), applies
 * the saved audio setting and starts loading SceneHome.
 */
using UnityEngine;
using System.Collections;
using GalneTor;
using GalneTor.DataBase;
using UnityEngine.UI;

public class LaunchManager : MonoBehaviour {
	[Header("ios iap id")]
	public string ios_full_version = string.Empty;
	public string ios_all_content = string.Empty;
	public string ios_all_level = string.Empty;
	public string ios_no_ads = string.Empty;

	[Header("google play iap id")]
	public string gp_full_version = string.Empty;
	public string gp_all_content = string.Empty;
	public string gp_all_level = string.Empty;
	public string gp_no_ads = string.Empty;

	[Header("amazon iap id")]
	public string amazon_full_version = string.Empty;
	public string amazon_all_content = string.Empty;
	public string amazon_all_level = string.Empty;
	public string amazon_no_ads = string.Empty;

	[Header("Other")]
	[Range(0.1f, 1f)]
	public float bgVolume = 1f;

	// Use this for initialization
	IEnumerator Start () {
		// 设置游戏的帧率
		Application.targetFrameRate = 60;
		Input.multiTouchEnabled = false;

		// 解锁相关的信息
		// iOS 为默认值
		UnlockManager.full_version = ios_full_version.Trim();
		UnlockManager.all_content = ios_all_content.Trim();
		UnlockManager.all_level = ios_all_level.Trim();
		UnlockManager.no_ads = ios_no_ads.Trim();
		UnlockManager.instance.Init();

		// Android
		if (Application.platform == RuntimePlatform.Android) {
			// The platform code is read from a static int on the Android IAP Java object: 32
			// selects the Google Play IDs, and any other value selects the Amazon IDs.
			int platformCode = AndroidHelper
				.getIapManagerAndroidObject()
				.GetStatic<int>("platformCode");

			// GooglePlay 32
			if (platformCode == 32) {
				UnlockManager.full_version = gp_full_version.Trim();
				UnlockManager.all_content = gp_all_content.Trim();
				UnlockManager.all_level = gp_all_level.Trim();
				UnlockManager.no_ads = gp_no_ads.Trim();
			} 
			// Amazon
			else {
				UnlockManager.full_version = amazon_full_version.Trim();
				UnlockManager.all_content = amazon_all_content.Trim();
				UnlockManager.all_level = amazon_all_level.Trim();
				UnlockManager.no_ads = amazon_no_ads.Trim();
			}
		}

		yield return new WaitForSeconds(0.12f); // 添加等待的时间

		// 加载主模块
		if(!GameKit.DEBUG.BUILD_RAW_APK){
			ModuleManager.Instance.EnterModule(GameKit.STUDIONAME + "studio", false);
		}

		// 设置声音的开关，声音大小，背景大小
		AudioListener.volume = PlayerPrefs.GetInt("audio", 1);
		AudioManager.Instance.bgMusicVolume = bgVolume;

		if (!UnlockManager.instance.GetUnlockAllContent()) {
		}

		// 切场景之前，加载场景
		Loading load = Loading.Create("SceneHome", 0);
		load.isLaunchLoading = true;
		load.nextDelay = 2;
	}
}
