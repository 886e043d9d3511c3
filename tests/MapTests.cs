// The Enter scene, the main menu and intro, the map, the upgrade tree, settings, shop, share, ads,
// the debug panel and saved progress, through the host's scenes.
using System.Linq;
using ChartboostSDK;
using Facebook.Unity;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// new Play() starts a first run, while new Play(keep: true) starts another run over the
/// PlayerPrefs the earlier one left, which the checks on saved progress rely on.
/// </summary>
public class MapTests
{
	[Fact]
	public void EnterSetsUpTheServicesAndItsStartLoadsTheMap()
	{
		Play play = new Play();
		Assert.NotNull(GameObject.Find("IAPManager"));
		Assert.True(FB.IsInitialized);
		Assert.NotNull(GameObject.Find("AdsManager"));

		// The click is sent by invoking onClick directly: the loading screen appears at once and
		// the map scene follows within 0.1 s.
		Play.Find<Button>("btn_Enter").onClick.Invoke();
		Assert.NotNull(GameObject.Find("gui_LoadingScreen(Clone)"));
		play.Do("wait 0.1");
		Assert.Equal("MapUpgradeTree", Engine.activeScene);
		Assert.Contains("btn_Start \"Start\"", play.Show());
	}

	[Fact]
	public void EnterSkipsSignInAfterTheShareBonusAndAdsOnceRemoved()
	{
		new Play();
		// Both prefs are written in the first run, so the second run skips the Facebook init and
		// the ads manager but still creates the IAP manager.
		PlayerPrefs.SetString("SocialCompleted", "completed");
		PlayerPrefs.SetString("AdsDisabled", "disabled");
		new Play(keep: true);
		Assert.False(FB.IsInitialized);
		Assert.Null(GameObject.Find("AdsManager"));
		Assert.NotNull(GameObject.Find("IAPManager"));
	}

	[Fact]
	public void FirstStartPlaysTheIntroThenOpensLevelOne()
	{
		Play play = new Play();
		play.Do("click btn_Enter", "click btn_Start");
		Assert.Contains("startTextMesh: The bugs are coming.", play.Show());
		// Two key presses half a second apart move through the intro; on a first start it ends on
		// level 1's panel, on a later launch on the buttons panel.
		play.Do("key", "wait 0.5", "key", "wait 4");
		string shown = play.Show();
		Assert.Contains("lbl_Caption: Red Desert", shown);
		Assert.Contains("txt_LevelDescription: Location 1: stages 1 to 10.", shown);
		Assert.DoesNotContain("startTextMesh", shown);

		// A later launch: the intro leads to the buttons panel.
		play = new Play(keep: true);
		play.Do("click btn_Enter", "click btn_Start", "key", "wait 0.5", "key", "wait 4");
		Assert.Contains("btn_Upgrades", play.Show());
		Assert.DoesNotContain("Red Desert", play.Show());
	}

	[Fact]
	public void RateOpensTheStorePageAndExitQuits()
	{
		Play play = new Play();
		play.Do("click btn_Enter", "click btn_Rate");
		// OpenURL is checked through the text Play prints, and Exit through the host's quit flag.
		Assert.Contains("Application.OpenURL: market://details?id=com.welviro.ABD_full", play.printed.ToString());
		play.Do("click btn_Exit");
		Assert.True(play.host.quit);
	}

	[Fact]
	public void MapShowsTheCheckpointsReachedAndOpensALevel()
	{
		Play play = new Play();
		// Location 1 holds stages 1 to 10, as the intro test reads, so stage 35 lies in the fourth
		// location: Checkpoint_4 shows, Checkpoint_5 and Checkpoint_20 don't, and a passed
		// checkpoint such as 2 is drawn fully transparent.
		Play.Player.SetCompanyStage(35);
		play.ToButtons();
		string shown = play.Show();
		Assert.Contains("Checkpoint_4", shown);
		Assert.DoesNotContain("Checkpoint_5", shown);
		Assert.Equal(0, Host.Control("Checkpoint_2").GetComponent<SpriteRenderer>().color.a);
		Assert.DoesNotContain("Checkpoint_20", shown);

		play.Do("click Checkpoint_2", "wait 0.5");
		Assert.Contains("lbl_Caption: Crater Valley", play.Show());
	}

	[Fact]
	public void AfterATenthStageTheMapMovesOnAndOffersTheShareOnce()
	{
		Play play = new Play();
		play.ToButtons();
		Play.Player.SetCompanyStage(21);
		MainMenu.locationChanged = true;
		// With locationChanged set, applying stage 21 from the debug panel first shows no caption
		// at 0.5 s; the move on takes about four seconds more, then Ice Fields shows and the
		// path's _CutOut is 0.15.
		play.Do("click btn_Debug", "click btn_DebugApply", "wait 0.5");
		Assert.DoesNotContain("lbl_Caption", play.Show());
		play.Do("wait 4");
		Assert.Contains("lbl_Caption: Ice Fields", play.Show());
		Assert.Equal(0.15f, Object.FindObjectOfType<MainMenu>().map_Path.GetComponent<Renderer>().sharedMaterial.GetFloat("_CutOut"), 3);

		play.Do("click btn_LevelClose");
		Assert.Contains("txt_ShareOffer", play.Show());
		// ShareNever stores DontShowProposal, after which ShowShareProposal shows no offer.
		play.Do("click btn_ShareNever");
		Assert.True(PlayerPrefs.HasKey("DontShowProposal"));
		Object.FindObjectOfType<MainMenu>().ShowShareProposal();
		Assert.DoesNotContain("txt_ShareOffer", play.Do("wait 0.1") + play.Show());
	}

	[Fact]
	public void UpgradeSpendsThePriceAndRaisesTheLevel()
	{
		Play play = new Play().ToButtons();
		// With the start's $100 the Damage upgrade costs exactly all of it: money drops to $0, the
		// level to 2 and the shown value goes from 4 to 5.
		play.Do("click btn_Upgrades", "click tn_Damage");
		Assert.Contains("current: 4;", play.Show());
		Assert.Contains("txt_UpgradePrice: $100", play.Show());
		play.Do("click btn_Upgrade");
		string shown = play.Show();
		Assert.Contains("txt_PlayerMoney: $0", shown);
		Assert.Contains("txt_DamageLevel: 2", shown);
		Assert.Contains("current: 5;", shown);

		// Without the money nothing changes.
		play.Do("click tn_Push", "click btn_Upgrade");
		// Push now costs more than the $0 left, so its level stays 1.
		Assert.Equal(1, Play.Player.GetPropByName("Push").level);

		// A progress saved: a second run keeps the money and the level.
		play = new Play(keep: true).ToButtons();
		play.Do("click btn_Upgrades");
		Assert.Contains("txt_PlayerMoney: $0", play.Show());
		Assert.Contains("txt_DamageLevel: 2", play.Show());
	}

	[Fact]
	public void LockedAndCappedNodesCantBeUpgraded()
	{
		Play play = new Play();
		Play.Player.SetMoney(100000);
		Play.Player.SetPropLevel(Play.Player.GetPropByName("Push"), 10);
		play.ToButtons().Do("click btn_Upgrades", "click tgl_Defence", "click tn_LaserT");
		// LaserT needs Base life and Damage at level 2 first, so even $100000 doesn't buy it and
		// its level stays 0.
		Assert.Contains("need: Base life=2; Damage=2;", play.Show());
		play.Do("click btn_Upgrade");
		Assert.Equal(0, Play.Player.GetPropByName("LaserT").level);

		// Push at level 10 is at its cap: no price is shown, the money stays $100000 and the max
		// label is active.
		play.Do("click tn_Push");
		Assert.Contains("max level achieved", play.Show());
		Assert.DoesNotContain("txt_UpgradePrice", play.Show());
		play.Do("click btn_Upgrade");
		Assert.Equal(100000, Play.Player.money);
		Assert.True(Host.Control("txt_PushMax").activeSelf);
	}

	[Fact]
	public void TreeTabsBackAndToBattle()
	{
		Play play = new Play().ToButtons();
		play.Do("click btn_Upgrades", "click tgl_SpecialWeapons", "wait 2");
		// The special weapons tab scrolls the tree halfway within two seconds; leaving and
		// reopening the tree selects the Guns tab and scrolls back to 0.
		Assert.Equal(0.5f, Play.Find<ScrollRect>("uTree_Scroll View").horizontalNormalizedPosition, 2);
		play.Do("click btn_Back");
		Assert.Contains("tgl_PrimeWeapons \"Guns\" [x]", play.Do("click btn_Upgrades") + play.Show());
		Assert.Equal(0, Play.Find<ScrollRect>("uTree_Scroll View").horizontalNormalizedPosition, 2);
		play.Do("click btn_ToBattle");
		Assert.Equal("GameOnLevel", Engine.activeScene);
	}

	[Fact]
	public void SettingsAreAppliedAndSaved()
	{
		Play play = null;
		// The first run is created under a decimal comma; the settings chosen there, Russian texts
		// and low quality (texture limit 2), must hold in the next run.
		Play.OnCommaDecimals(() => play = new Play().ToButtons());
		play.Do("click btn_Settings", "click tgl_Music", "click tgl_Sound", "click cb_Quality/quality_low", "click cb_Language/Russian");
		Assert.Equal(27, Play.Find<Text>("lbl_btn_SettingsClose").fontSize);
		string shown = play.Show();
		Assert.Contains("btn_Upgrades \"Улучшения\"", shown);
		Assert.Contains("cb_Quality/quality_high \"Высокое\"", shown);
		Assert.Contains("txt_Selected: Низкое", shown);
		Assert.Equal(0, AudioListener.volume);
		Assert.Equal(2, QualitySettings.masterTextureLimit);

		// In the second run Push goes from 9 to 10, so its max label is first shown while the
		// language is still Russian.
		play = new Play(keep: true);
		Play.Player.SetMoney(100000);
		Play.Player.SetPropLevel(Play.Player.GetPropByName("Push"), 9);
		play.ToButtons().Do("click btn_Upgrades", "click tn_Push", "click btn_Upgrade", "click btn_Back", "click btn_Settings");
		shown = play.Show();
		Assert.Contains("tgl_Music \"Музыка выкл.\" [x]", shown);
		Assert.Contains("tgl_Sound \"Звук выкл.\" [x]", shown);
		Assert.True(Object.FindObjectOfType<MainMenu>().GetComponent<AudioSource>().mute);
		Assert.Equal(2, QualitySettings.masterTextureLimit);
		play.Do("click cb_Quality/quality_medium", "click cb_Language/English");
		Assert.Contains("txt_Selected: Medium", play.Show());
		// A label first shown in Russian gets its own size back in English.
		play.Do("click btn_SettingsClose", "click btn_Upgrades");
		// Switched back to English, that label has size 30, not the 27 the Russian close label
		// had.
		Assert.Equal(30, Play.Find<Text>("txt_PushMax").fontSize);
	}

	[Fact]
	public void ShopIsOfflineAndAnUnpaidPurchaseShowsTheMessage()
	{
		Play play = new Play().ToButtons();
		play.Do("click btn_Shop");
		// No prices are set, so all five products show offline, and buying one shows the message
		// and leaves the $100.
		Assert.Equal(5, play.Show().Split("txt_Price: <color=#FFDE37FF>offline</color>").Length - 1);
		play.Do("click btn_10000");
		Assert.Contains("txt_IAPMessage", play.Show());
		Assert.Equal(100, Play.Player.money);
	}

	[Fact]
	public void PaidPurchasesAddMoneyOrRemoveTheAds()
	{
		Play play = new Play(setup: () =>
		{
			// Each price is "$" and the id's length, so "$17" can only be 5000_credits_pack; the
			// other three packs give 18 and no_ads 6.
			StoreStandIn.prices = new[] { "5000_credits_pack", "10000_credits_pack", "15000_credits_pack", "20000_credits_pack", "no_ads" }.ToDictionary(id => id, id => "$" + id.Length);
			StoreStandIn.paysPurchases = true;
		}).ToButtons();
		play.Do("click btn_Shop");
		Assert.Contains("txt_Price: $17", play.Show());
		play.Do("click btn_20000");
		// The 20000 pack is paid and added to the start's $100.
		Assert.Equal(20100, Play.Player.money);
		Assert.DoesNotContain("txt_IAPMessage", play.Show());

		// Buying no_ads stores AdsDisabled, hides its button and removes the AdsManager at once.
		play.Do("click btn_noads");
		Assert.True(PlayerPrefs.HasKey("AdsDisabled"));
		Assert.DoesNotContain("btn_noads", play.Show());
		Assert.Null(GameObject.Find("AdsManager"));
	}

	[Fact]
	public void ShareAnswersErrorsCancelsAndPaysOnce()
	{
		Play play = new Play().ToButtons();
		play.Do("click btn_Shop", "click btn_facebook");
		Assert.Contains("txt_IAPMessage", play.Show());

		play = new Play(keep: true).ToButtons();
		FB.loginResult = new Result { Cancelled = true };
		play.Do("click btn_Shop", "click btn_facebook");
		Assert.DoesNotContain("txt_IAPMessage", play.Show());

		FB.loginResult = new Result { RawResult = "{\"access_token\":\"t\"}" };
		FB.shareResult = new Result { RawResult = "{\"postId\":\"1\"}" };
		// A login and a share that both succeed pay $1000 once, over the $100, store
		// SocialCompleted and hide the button; a second share pays nothing.
		play.Do("click btn_facebook");
		Assert.Equal(1100, Play.Player.money);
		Assert.True(PlayerPrefs.HasKey("SocialCompleted"));
		Assert.DoesNotContain("btn_facebook", play.Show());
		Object.FindObjectOfType<MainMenu>().OnShareFacebook();
		Assert.Equal(1100, Play.Player.money);
	}

	[Fact]
	public void AnInterstitialIsTriedOnReturnFromABattleUnlessAdsWereRemoved()
	{
		Play play = new Play().ToButtons();
		// The request counters are static and shared by all tests, so only the changes from these
		// start values are checked.
		int chartboost = Chartboost.requests, admob = InterstitialAd.requests;
		play.Do("click btn_Upgrades", "click btn_ToBattle", "click btn_Pause", "click btn_Exit");
		Assert.Equal("MapUpgradeTree", Engine.activeScene);
		Assert.Equal(chartboost + 1, Chartboost.requests);
		Assert.Equal(admob + 1, InterstitialAd.requests);

		PlayerPrefs.SetString("AdsDisabled", "disabled");
		// With AdsDisabled set, a second return from battle requests no Chartboost interstitial.
		play.Do("click btn_ToBattle", "click btn_Pause", "click btn_Exit");
		Assert.Equal(chartboost + 1, Chartboost.requests);
	}

	[Fact]
	public void DebugPanelSetsStagesAndMoneyAndResetsTheUpgrades()
	{
		Play play = new Play().ToButtons();
		Play.Player.SetPropLevel(Play.Player.GetPropByName("Damage"), 5);
		Play.Player.MuteSound(true);
		// Applying the debug fields sets the company stage, the endless stage and the money, as
		// the tree then shows.
		play.Do("click btn_Debug", "type inp_CompanyStage 35", "type inp_EndlessStage 7", "type inp_Money 5000", "click btn_DebugApply", "click btn_Back");
		Assert.Contains("txt_CurLevel: 35", play.Do("click btn_Upgrades") + play.Show());
		Assert.Equal(7, Play.Player.endlessStage);
		Assert.Contains("txt_PlayerMoney: $5000", play.Show());

		// Reset puts the upgrades and the current level back to 1 but keeps the money and the mute
		// setting.
		play.Do("click btn_Back", "click btn_Debug", "click btn_DebugReset", "click btn_Back", "click btn_Upgrades");
		Assert.Contains("txt_PlayerMoney: $5000", play.Show());
		Assert.Contains("txt_CurLevel: 1", play.Show());
		Assert.Equal(1, Play.Player.GetPropByName("Damage").level);
		Assert.True(Play.Player.muteSound);
	}
}
