/*
 * Checks launch: on its first frame LaunchManager copies the platform's store product ids into
 * UnlockManager's statics, then enters the studio module and loads SceneHome through the loading
 * screen. On Android the iap manager's platformCode static chooses the gp or amazon id set.
 */
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void Launch_copies_store_ids_enters_studio_and_loads_home_through_loading()
	{
		PlayerPrefs.SetInt("CurrentLv", 3);
		PlayerPrefs.SetInt("audio", 0);
		int homeBuilt = 0;
		Host.RegisterScene("SceneHome", () => homeBuilt++);
		Make.Build<LaunchManager>("Launch", null, l => {
			// The padded value comes back as "fv", so ids are trimmed when copied.
			l.ios_full_version = " fv ";
			l.ios_all_content = "ac";
			l.ios_all_level = "al";
			l.ios_no_ads = "na";
		});
		Host.Frame();
		Assert.Equal("fv", UnlockManager.full_version);
		Assert.Equal("na", UnlockManager.no_ads);
		Assert.Equal(3, UnlockManager.currentLv);
		Assert.Empty(ModuleManager.Instance.entered);

		StepUntil(() => homeBuilt == 1);
		Assert.Contains(("vampirestory1.0_studio", false), ModuleManager.Instance.entered);
		Assert.Equal(0f, AudioListener.volume);
		Assert.Equal("SceneHome", Host.ActiveScene);
		Assert.True(Loading.current.isLaunchLoading);
		Assert.Equal(2f, Loading.current.nextDelay);
		Assert.Null(GameObject.Find("Launch"));
	}

	[Theory]
	[InlineData(32, "gp")]
	[InlineData(null, "amazon")]
	public void On_Android_the_store_platform_code_picks_the_Google_Play_or_Amazon_ids(int? platformCode, string ids)
	{
		Application.platform = RuntimePlatform.Android;
		// With the code left unset the Amazon ids are expected; 32 selects the Google Play ones.
		if (platformCode != null) AndroidHelper.getIapManagerAndroidObject().statics["platformCode"] = platformCode.Value;
		Make.Build<LaunchManager>("Launch", null, l => {
			(l.ios_full_version, l.ios_no_ads) = ("ios_fv", "ios_na");
			(l.gp_full_version, l.gp_no_ads) = ("gp_fv", "gp_na");
			(l.amazon_full_version, l.amazon_no_ads) = ("amazon_fv", "amazon_na");
		});
		Host.Frame();
		Assert.Equal(ids + "_fv", UnlockManager.full_version);
		Assert.Equal(ids + "_na", UnlockManager.no_ads);
	}
}
