/*
 * Runs the menu scene: main menu, intro comic, progress map, tutorial, settings, upgrade tree and
 * in-app store panels, each a CustomGUIComposer component that this behaviour enables and slides
 * in or out. Start picks the entry screen from the player's stage and from static flags that
 * survive scene loads. It also subscribes to store events and applies saved quality, audio and
 * camera settings. ShowGUI and HideGUI queue slide animations that UpdateGUIShowing advances every
 * frame, disabling a composer once it has slid off screen. Handlers taking the pressed
 * CustomGUIElement switch state and call Player to change money, stage and upgrade levels, or load
 * another scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Soomla.Store;

public class UpgradeTreeGUIHandler : MonoBehaviour
{
	/// <summary>
	/// Tracks the active screen; Update only handles map taps in map, and onUnexpectedErrorInStore
	/// only shows the error panel in upgradeTree.
	/// </summary>
	public enum MainMenuState
	{
		mainMenu,
		comics,
		tutorial,
		showMap,
		map,
		upgradeTree,
		final,
		settings
	}
	
	public const int		mesu_life		= 2;
	public const int		mesu_template	= 3;
	
	public const int		metr_wins	= 19;
	/// <summary>
	/// Used as the number of stages per map point: (stage-1)/metr_looses picks the point index, so
	/// stages 1–20 give 0, 21–40 give 1 and stage 45 gives 2.
	/// </summary>
	public const int		metr_looses	= 20;
	
	/// <summary>
	/// Edge a panel slides in from or out to; ShowGUI and HideGUI offset Elements[0] by its own
	/// width or height in that direction.
	/// </summary>
	private enum guiShowHideType
	{
		fromLeft,
		fromRight,
		fromTop,
		fromBottom
	}
	
	const float				showAdsInterval = 0;
	public const float		adsFailedRequestDelay = 40;

	/// <summary>
	/// Static fields belong to the type rather than to the scene object, so these keep their values
	/// across Application.LoadLevel and Start reads them to choose the screen after a reload.
	/// </summary>
	public static bool comicsPlaied = false;
	public static bool locationChanged = false;
	public static bool exitGamePressed = false;
	public static bool gameStarted = false;
	/// <summary>
	/// Provider ShowAd tries first on its next call, cycling 0, 1, 2.
	/// </summary>
	public static int	displayAdIndx = 0;
	public static float	lastAdShowTime = 0;
	private MainMenuState	state;
	
	private CustomGUIComposer upgradeTreeGUI;
	private CustomGUIComposer mainMenuGUI;
	private CustomGUIComposer getCreditsGUI;
	private CustomGUIComposer mapGUI;
	private CustomGUIComposer finGUI;
	private CustomGUIComposer lvlDescriptionGUI;
	private CustomGUIComposer tutorialGUI;
	private CustomGUIComposer settingsGUI;
	private CustomGUIComposer confirmPesetProgressGUI;
	private CustomGUIComposer levelGUI;
	private CustomGUIComposer getCreditsErrorGUI;
	private CustomGUIComposer freeVerRewardGUI;
	
	private CustomGUIElement[] tutorials;
	
	/// <summary>
	/// Used as the SmoothDamp smooth time for panel slides and as the per-step alpha decrement when
	/// the comic's trajectory fades out.
	/// </summary>
	private const float menuShowSpeed = 0.05f;
	/// <summary>
	/// One pending slide: the composer, its direction, and the rect Elements[0] must reach; a
	/// target at (0,0) means show, any other target means hide and disable on arrival.
	/// </summary>
	private struct GUIToUpdateStruct
	{
		public CustomGUIComposer guiToUpdate;
		public guiShowHideType type;
		public Rect target;
		
		public GUIToUpdateStruct(CustomGUIComposer guiToUpdate, guiShowHideType type, Rect target)
		{
			this.guiToUpdate = guiToUpdate;
			this.type = type;
			this.target = target;
		}
	}
	
	/// <summary>
	/// Holds at most one entry per composer, because ShowGUI and HideGUI remove an existing entry
	/// for the same composer before adding theirs.
	/// </summary>
	private List<GUIToUpdateStruct> GuisToUpdate = new List<GUIToUpdateStruct>();
	
	private Player player;
	
	private CustomGUIElement	selectedNode;
	private CustomGUIElement	btn_GetCredits;
	private PlayerProperty		selectedProp;
	
	private string currentCategory;
	
	/// <summary>
	/// Timers for the blinking get-credits button; -1 marks the phase that is not running, so only
	/// one of the two counts at a time.
	/// </summary>
	private float dispTime;
	private float hidTime;
	
	public GameObject LoadingScreen;
	
	private AudioSource audioSourceSounds;
	private AudioSource audioSourseMusic;
	
	public AudioClip clickItemSound;
	public AudioClip upgradeClickSound;
	public AudioClip completeGameMusic;
	
	public TextAsset textsFile;
	public TextMesh startTextMesh;
	public TextMesh tapToSkip;
	
	/// <summary>
	/// Text blocks from textsFile split on '*'; index 0 is the comic intro, and map point i shows
	/// Texts[i].
	/// </summary>
	private string[] Texts;
	private BundleID bundleID;
	/// <summary>
	/// Lowest master texture limit allowed for this screen size, where 0 is full resolution and
	/// each step up halves textures.
	/// </summary>
	private int MaxQuality;
	
	public GoogleAnalyticsV3 analytics;
	
	private void Start()
	{
		bundleID = (BundleID)Resources.Load("BundleID");
		
		// Analytics failures are swallowed so the menu still starts without it.
		try
		{
			analytics.LogScreen("Menu");
		}
		catch{}
		
		player = Player.curPlayerInstance;
		
		
		// Small screens get a higher minimum texture limit: an 800x600 screen gets 1, a 480x320
		// screen gets 2, and any screen with a side of 1024 or more gets 0.
		MaxQuality = 0;
		if((Screen.height < 1024) && (Screen.width < 1024))
		{
			MaxQuality = 1;
		}
		if((Screen.height <= 512) && (Screen.width <= 512))
		{
			MaxQuality = 2;
		}
		
		// A saved setting is kept only if it is not below MaxQuality; otherwise the minimum is
		// applied and stored back on the player.
		if(PlayerPrefs.HasKey(player.playerName + "_quality") &&
		   (PlayerPrefs.GetInt(player.playerName + "_quality") >= MaxQuality))
		{
			QualitySettings.masterTextureLimit = PlayerPrefs.GetInt(player.playerName + "_quality");
		}
		else
		{
			QualitySettings.masterTextureLimit = MaxQuality;
			player.SetQuality(MaxQuality);
		}

		// Composers are taken by component order on this GameObject, so reordering components in
		// the scene reassigns every panel.
		upgradeTreeGUI = GetComponents<CustomGUIComposer>()[0];
		mainMenuGUI = GetComponents<CustomGUIComposer>()[1];
		getCreditsGUI = GetComponents<CustomGUIComposer>()[2];
		mapGUI = GetComponents<CustomGUIComposer>()[3];
		finGUI = GetComponents<CustomGUIComposer>()[4];
		lvlDescriptionGUI = GetComponents<CustomGUIComposer>()[5];
		tutorialGUI = GetComponents<CustomGUIComposer>()[6];
		settingsGUI = GetComponents<CustomGUIComposer>()[7];
		confirmPesetProgressGUI = GetComponents<CustomGUIComposer>()[8];
		levelGUI = GetComponents<CustomGUIComposer>()[9];
		getCreditsErrorGUI = GetComponents<CustomGUIComposer>()[10];
		freeVerRewardGUI = GetComponents<CustomGUIComposer>()[11];
		
		// The three tutorial pages; exactly one is enabled at a time, and OnTutorialNext cycles
		// through them.
		tutorials = new CustomGUIElement[]{
			tutorialGUI.GetGUIElementByName("frm_Tutorial1"),
			tutorialGUI.GetGUIElementByName("frm_Tutorial2"),
			tutorialGUI.GetGUIElementByName("frm_Tutorial3"),
		};
		
		tutorials[0].isEnabled = true;
		tutorials[1].isEnabled = false;
		tutorials[2].isEnabled = false;
		
		// Every panel starts hidden; the entry branch at the end of Start turns on the one to
		// show.
		upgradeTreeGUI.enabled = false;
		mainMenuGUI.enabled = false;
		getCreditsGUI.enabled = false;
		mapGUI.enabled = false;
		finGUI.enabled = false;
		lvlDescriptionGUI.enabled = false;
		tutorialGUI.enabled = false;
		settingsGUI.enabled = false;
		confirmPesetProgressGUI.enabled = false;
		levelGUI.enabled = false;
		getCreditsErrorGUI.enabled = false;
		freeVerRewardGUI.enabled = false;
		
		// TrimStart removes the line breaks left after each '*' separator so each text begins with
		// its first visible character.
		Texts = textsFile.text.Split('*');
		for(int i = 0; i < Texts.Length; i++)
		{
			if(Texts[i].Length > 0)
			{
				Texts[i] = Texts[i].TrimStart('\n', '\r');
			}
		}
		
		selectedNode = null;
		selectedProp = null;
		// The power-weapon group is the default tab; OnSelectCategory changes it and OnMapPressed
		// resets it.
		currentCategory = "grp_PWNodes";
		
		upgradeTreeGUI.GetGUIElementByName("frm_Money").text = ("$ " + player.money.ToString());
		upgradeTreeGUI.GetGUIElementByName("lbl_Stage").text = ("DAY - " + player.stage.ToString());
		upgradeTreeGUI.GetGUIElementByName("frm_Description").text = ("Description");
		
		CheckTreeNodes(currentCategory);
		
		btn_GetCredits = upgradeTreeGUI.GetGUIElementByName("btn_GetCredits");
		
		// With hidTime at 0, the first Update that sees the tree enabled already has more than 0.2
		// s elapsed, so it shows "get credits" and starts the 2 s display phase.
		dispTime = Time.time;
		hidTime = 0;
		
		if(player.muteSound)
		{
			settingsGUI.GetGUIElementByName("lbl_SoundOn").text = "off";
		}else
		{
			settingsGUI.GetGUIElementByName("lbl_SoundOn").text = "on";
		}
		
		if(player.muteMusic)
		{
			settingsGUI.GetGUIElementByName("lbl_MusicOn").text = "off";
		}else
		{
			settingsGUI.GetGUIElementByName("lbl_MusicOn").text = "on";
		}
		
		if(player.quality == 0)
		{
			settingsGUI.GetGUIElementByName("lbl_QualityOn").text = "high";
		}else
		if(player.quality == 1)
		{
			settingsGUI.GetGUIElementByName("lbl_QualityOn").text = "mid";
		}else
		if(player.quality == 2)
		{
			settingsGUI.GetGUIElementByName("lbl_QualityOn").text = "low";
		}
		
		// Sound effects are muted through the global listener volume, while music ignores the
		// listener volume and is muted only through its own AudioSource.
		AudioListener.pause = false;
		audioSourseMusic = GetComponents<AudioSource>()[0];
		audioSourceSounds = GetComponents<AudioSource>()[1];
		
		// Without this, setting AudioListener.volume to 0 for sound mute would also silence music.
		audioSourseMusic.ignoreListenerVolume = true;
		if(player.muteMusic)
		{
			audioSourseMusic.mute = true;
		}
		
		if(player.muteSound)
		{
			AudioListener.volume = 0;
		}else
		{
			AudioListener.volume = 1;
		}
		audioSourseMusic.Play();
		
		
		tapToSkip.gameObject.SetActive(false);
		// Fits 20 world units across the screen and puts the bottom edge at y = -10: at a 16:9
		// aspect the size is 5.625 and the camera y is -4.375.
		float screenRation = ((float)Screen.width) / ((float)Screen.height);
		Camera.main.orthographicSize = 10.0f / (screenRation);
		
		Camera.main.gameObject.transform.position = new Vector3(0, -10 + Camera.main.orthographicSize, -10);
		
		// Only the first and last map points are visible at first; reached points are turned on
		// below.
		foreach(GameObject mapPoint in map_Points)
		{
			mapPoint.SetActive(false);
		}
		map_Points[0].SetActive(true);
		map_Points[map_Points.Length-1].SetActive(true);
		
		// The last point becomes clickable only beyond stage 180, the final location.
		if(player.stage > 180)
		{
			map_Points[map_Points.Length-1].collider2D.enabled = true;
		}
		
		// The path shader reveals up to the fraction for the current location, for example
		// mapPathPercentage[2] at stage 45.
		map_Path.renderer.material.SetFloat("_CutOut", mapPathPercentage[((player.stage-1) / metr_looses) ]);
		
		// Points already passed are activated but made fully transparent; the current point is
		// activated after the loop with its own colour.
		for(int i = 1; i < ((player.stage-1)  / metr_looses); i++)
		{
			map_Points[i].SetActive(true);
			map_Points[i].GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
		}
	
		map_Points[((player.stage-1) / metr_looses)].gameObject.SetActive(true);
		traectory.renderer.material.SetFloat("_CutOut", -0.1f);
		shipPoint.gameObject.SetActive(false);
		
		
		// Each subscription here is removed in OnDestroy, so the static store events do not keep
		// calling a destroyed menu after a scene load.
		StoreEvents.OnMarketItemsRefreshFinished += onSoomlaMarketItemsRefreshFinished;
		
		StoreEvents.OnMarketPurchase += onMarketPurchase;
		StoreEvents.OnMarketPurchaseStarted += onMarketPurchaseStarted;
		
		StoreEvents.OnCurrencyBalanceChanged += onCurrencyBalanceChanged;
		
		StoreEvents.OnUnexpectedErrorInStore += onUnexpectedErrorInStore;

		StoreEvents.OnMarketPurchaseCancelled += onMarketPurchaseCancelled;
		
		StoreEvents.OnGoodBalanceChanged += onGoodBalanceChanged;
		
		// Stage 201 is past the last location and shows the ending screen with its own music
		// instead of the menu.
		if(player.stage == 201)
		{
			state = MainMenuState.final;
			mainMenuGUI.enabled = false;
			
			try
			{
				analytics.LogEvent(new EventHitBuilder()
				                  .SetEventCategory("Game")
				                  .SetEventAction("Final"));
			}
			catch{}
			
			// The ending art sits to the right of the map, and the zoom is capped at 7.2 so it
			// fits.
			Camera.main.gameObject.transform.position = new Vector3(30, 0, -10);
			if(Camera.main.orthographicSize > 7.2f)
			{
				Camera.main.orthographicSize = 7.2f;
			}
			
			ShowGUI(finGUI, guiShowHideType.fromBottom);
			
			audioSourseMusic.clip = completeGameMusic;
			audioSourseMusic.Play();
		}else
		if(!gameStarted)
		{
			// First entry since the process started: initialise the store, offer the reward, and
			// preload interstitials unless no_ads is owned.
			try
			{
				SoomlaStore.Initialize(new Soomla_InGameProducts());
				CheckFreeVerReward();
				if(StoreInventory.GetItemBalance("no_ads") == 0)
				{
					AdMobObject.instance.RequestInterstitial();
					AdBuddizObject.instance.CashAds();
					ChartboostObject.instance.CashInterstitial();
				}
			}//there is no Soomla service
			catch {}
			
			// Set even when store setup throws, so later returns to this scene take the else
			// branch.
			gameStarted = true;
			mainMenuGUI.enabled = true;
		}else
		{
			// Returning from another scene: exitGamePressed leads to the main menu,
			// locationChanged leads to the animated map advance, and otherwise the upgrade tree
			// opens after an ad attempt.
			RefreshStoreGUI();
			
			if(exitGamePressed)
			{
				exitGamePressed = false;
				mainMenuGUI.enabled = true;
				state = MainMenuState.mainMenu;
			}else
			if(locationChanged)
			{
				locationChanged = false;
				state = MainMenuState.showMap;
				StartCoroutine(ShowMap());
			}else
			{
				state = MainMenuState.upgradeTree;
				
				ShowAd();
				
				upgradeTreeGUI.enabled = true;
			}
		}
	}
	
	/// <summary>
	/// Refreshes the store inventory, then reapplies the purchased label for no_ads; any store
	/// exception is ignored.
	/// </summary>
	private void RefreshStoreGUI()
	{
		try
		{
			SoomlaStore.RefreshInventory();
			onGoodBalanceChanged(null, 0, 0);
		}//there is no Soomla service
		catch {}
	}
	
	private void OnDestroy()
	{
		StoreEvents.OnMarketItemsRefreshFinished -= onSoomlaMarketItemsRefreshFinished;
		
		StoreEvents.OnMarketPurchase -= onMarketPurchase;
		StoreEvents.OnMarketPurchaseStarted -= onMarketPurchaseStarted;
		
		StoreEvents.OnCurrencyBalanceChanged -= onCurrencyBalanceChanged;
		
		StoreEvents.OnUnexpectedErrorInStore -= onUnexpectedErrorInStore;
		
		StoreEvents.OnMarketPurchaseCancelled -= onMarketPurchaseCancelled;
		
		StoreEvents.OnGoodBalanceChanged -= onGoodBalanceChanged;
	}
	
	private void onSoomlaMarketInit()
	{
	}
	
	/// <summary>
	/// Enables the two buying elements while a purchase is in progress; purchase, cancellation and
	/// error close disable them again.
	/// </summary>
	public void onMarketPurchaseStarted(PurchasableVirtualItem pvi)
	{
		getCreditsGUI.GetGUIElementByName("frame_Buying").isEnabled = true;
		getCreditsGUI.GetGUIElementByName("btn_BuyingHack").isEnabled = true;
	}

	public void onMarketPurchase(PurchasableVirtualItem pvi, string payload, Dictionary<string, string> extra)
	{
		getCreditsGUI.GetGUIElementByName("frame_Buying").isEnabled = false;
		getCreditsGUI.GetGUIElementByName("btn_BuyingHack").isEnabled = false;
	}
	
	/// <summary>
	/// Store currency changes are mirrored into the player's money by adding amountAdded, so the
	/// store balance itself is not copied.
	/// </summary>
	public void onCurrencyBalanceChanged(VirtualCurrency virtualCurrency, int balance, int amountAdded)
	{
		player.SetMoney(player.money + amountAdded);
	}

	public void onMarketPurchaseCancelled(PurchasableVirtualItem pvi)
	{
		getCreditsGUI.GetGUIElementByName("frame_Buying").isEnabled = false;
		getCreditsGUI.GetGUIElementByName("btn_BuyingHack").isEnabled = false;
	}
	
	/// <summary>
	/// Only shown while on the upgrade tree; in other states the error is dropped.
	/// </summary>
	public void onUnexpectedErrorInStore(string message)
	{
		if(state == MainMenuState.upgradeTree)
		{
			ShowGUI(getCreditsErrorGUI, guiShowHideType.fromTop);
		}
	}
	
	private void OnGetCreditsErrorClose(CustomGUIElement element)
	{
		getCreditsGUI.GetGUIElementByName("frame_Buying").isEnabled = false;
		getCreditsGUI.GetGUIElementByName("btn_BuyingHack").isEnabled = false;
		
		HideGUI(getCreditsErrorGUI, guiShowHideType.fromTop);
	}
	
	/// <summary>
	/// Replaces the four credit-pack buttons and the no_ads slot (button 5) with market-localised
	/// description and price, skipping any that come back empty.
	/// </summary>
	private void onSoomlaMarketItemsRefreshFinished(List<MarketItem> items)
	{
		string str;
		
		for(int i = 1; i <= 4; i++)
		{
			str = ((PurchaseWithMarket)StoreInfo.GetPurchasableItemWithProductId("credits_pack_" + i + "_t").PurchaseType).MarketItem.MarketDescription;
			if(str != string.Empty)
			{
				getCreditsGUI.GetGUIElementByName("btn_Buy_" + i).text = str;
			}
			str = ((PurchaseWithMarket)StoreInfo.GetPurchasableItemWithProductId("credits_pack_" + i + "_t").PurchaseType).MarketItem.MarketPriceAndCurrency;
			if(str != string.Empty)
			{
				getCreditsGUI.GetGUIElementByName("lbl_Buy_" + i).text = str;
				getCreditsGUI.GetGUIElementByName("lbl_Buy_" + i).styleName = "lblPriceInMarket";
			}
		}
		
		str = ((PurchaseWithMarket)StoreInfo.GetPurchasableItemWithProductId("no_ads").PurchaseType).MarketItem.MarketDescription;
		if(str != string.Empty)
		{
			getCreditsGUI.GetGUIElementByName("btn_Buy_5").text = str;
		}
		str = ((PurchaseWithMarket)StoreInfo.GetPurchasableItemWithProductId("no_ads").PurchaseType).MarketItem.MarketPriceAndCurrency;
		if(str != string.Empty)
		{
			getCreditsGUI.GetGUIElementByName("lbl_Buy_5").text = str;
			getCreditsGUI.GetGUIElementByName("lbl_Buy_5").styleName = "lblPriceInMarket";
		}
		
		// Must run after the price labels are set, otherwise a no_ads price would overwrite the
		// "purchased" label.
		onGoodBalanceChanged(null, 0, 0);
	}
	
	public void onGoodBalanceChanged(VirtualGood good, int balance, int amountAdded)
	{
		if(StoreInventory.GetItemBalance("no_ads") > 0)
		{
			getCreditsGUI.GetGUIElementByName("lbl_Buy_5").text = "purchased";
			getCreditsGUI.GetGUIElementByName("lbl_Buy_5").styleName = "lblPriceInMarket";
		}
	}

	/// <summary>
	/// A saved money key marks an existing player, who is offered the reward until the flag is set;
	/// a fresh install sets the flag at once, so the dialog never appears for it.
	/// </summary>
	private void CheckFreeVerReward()
	{
		if(PlayerPrefs.HasKey(player.playerName + "_money"))
		{//the is no first start or saved game in pp
			if(!PlayerPrefs.HasKey("freeVersionReward"))
			{
				ShowGUI(freeVerRewardGUI, guiShowHideType.fromTop);
			}
		}else
		{//it is first start
			PlayerPrefs.SetInt("freeVersionReward", 1);
		}
	}
	/// <summary>
	/// Closing without choosing leaves the flag unset, so the dialog is offered again on the next
	/// cold start; either gift sets the flag.
	/// </summary>
	private void OnFreeVersionReward(CustomGUIElement guiElement)
	{
		if(guiElement.name == "btn_Close")
		{
			HideGUI(freeVerRewardGUI, guiShowHideType.fromTop);
		}
		
		if(guiElement.name == "btn_GetNoAds")
		{
			StoreInventory.GiveItem("no_ads", 1);
			
			PlayerPrefs.SetInt("freeVersionReward", 1);
			
			HideGUI(freeVerRewardGUI, guiShowHideType.fromTop);
		}
		
		if(guiElement.name == "btn_GetPack")
		{
			StoreInventory.GiveItem("CREDITS_PACK_2", 1);
			
			PlayerPrefs.SetInt("freeVersionReward", 1);
			
			HideGUI(freeVerRewardGUI, guiShowHideType.fromTop);
		}
	}
	
	/// <summary>
	/// Returns early if no_ads is owned or if less than showAdsInterval has passed since
	/// lastAdShowTime.
	/// </summary>
	private void ShowAd()
	{
		try{
			if(((Time.time - lastAdShowTime) < showAdsInterval) ||
			   (StoreInventory.GetItemBalance("no_ads") > 0))
			   {
					return;
			   }
			
			// Each branch advances displayAdIndx before its readiness check, so the next call
			// starts with the next provider even after a success. One pass can check all three
			// providers in turn. For example, starting at 1 with nothing ready: 1 → 2 → 0, then
			// the next pass starts at 0. A pass stops at the first ready provider.
			for(int i = 0; i < 3; i++)
			{
				if(displayAdIndx == 0)
				{
					Debug.Log("Try to show ad #" + displayAdIndx);
					
					displayAdIndx = 1;
					
					if(AdBuddizObject.instance.isReady())
					{
						Debug.Log("Showing ad #0");
						AdBuddizObject.instance.ShowAd();
						
						return;
					}else
					{
						AdBuddizObject.instance.TryToCahAgain();
					}
				}
				
				if(displayAdIndx == 1)
				{
					Debug.Log("Try to show ad #" + displayAdIndx);
					
					displayAdIndx = 2;
					
					if(ChartboostObject.instance.isReady())
					{
						Debug.Log("Showing ad #1");
						ChartboostObject.instance.ShowInterstitial();
						
						return;
					}
				}
				
				if(displayAdIndx == 2)
				{
					Debug.Log("Try to show ad #" + displayAdIndx);
					
					displayAdIndx = 0;
					
					if(AdMobObject.instance.isReady())
					{
						Debug.Log("Showing ad #2");
						AdMobObject.instance.ShowInterstitial();
						
						return;
					}
				}
			}
		}catch{}
	}
	
	/// <summary>
	/// A node name minus "tn_" is looked up as a player property. Names that match no property are
	/// treated as containers, and their children are checked recursively.
	/// </summary>
	private void checkTreeNode(CustomGUIElement node)
	{
		string propName = node.name.Replace("tn_", string.Empty);
		
		PlayerProperty prop = player.GetPropByName(propName);
		
		if(prop != null)
		{
			node.chidren[0].text = prop.level.ToString();
			if(player.isPropLocked(prop))
			{
				node.isLocked = true;
				node.chidren[0].styleName = "treeLabelLocked";
				node.chidren[0].text = "locked";
			}else
			{
				node.isLocked = false;
				if(prop.level == 0)
				{
					node.chidren[0].styleName = "treeLabelZero";
				}else
				{
					node.chidren[0].styleName = "treeLabelActive";
				}
				
				// maxLevel 0 means no cap, so "max" appears only for capped properties at or above
				// their cap.
				if((prop.maxLevel > 0) && (prop.level >= prop.maxLevel))
				{
					node.chidren[0].text = "max";
				}
			}
		}else
		{
			foreach(CustomGUIElement child in node.chidren)
			{
				checkTreeNode(child);
			}
		}
	}
	
	/// <summary>
	/// Refreshes labels for every node under the named group, including nested containers.
	/// </summary>
	private void CheckTreeNodes(string groupName)
	{
		CustomGUIElement category = upgradeTreeGUI.GetGUIElementByName(groupName);
		
		foreach(CustomGUIElement node in category.chidren)
		{
			checkTreeNode(node);
		}
	}
	
	/// <summary>
	/// Moves the panel off screen on the chosen side, enables it, and queues a slide to (0,0).
	/// Calling this on a panel that is already visible slides it in again from the edge.
	/// </summary>
	private void ShowGUI(CustomGUIComposer gui, guiShowHideType type = guiShowHideType.fromTop)
	{
		Rect targetRect;
		if(type == guiShowHideType.fromTop)
		{
			targetRect = new Rect(0, -gui.Elements[0].rect.height,
			                      gui.Elements[0].rect.width,
			                      gui.Elements[0].rect.height);
		}else
		if(type == guiShowHideType.fromBottom)
		{
			targetRect = new Rect(0, gui.Elements[0].rect.height,
			                      gui.Elements[0].rect.width,
			                      gui.Elements[0].rect.height);
		}else
		if(type == guiShowHideType.fromLeft)
		{
			targetRect = new Rect(-gui.Elements[0].rect.width, 0,
			                      gui.Elements[0].rect.width,
			                      gui.Elements[0].rect.height);
		}else
		{
			targetRect = new Rect(gui.Elements[0].rect.width, 0,
			                      gui.Elements[0].rect.width,
			                      gui.Elements[0].rect.height);
		}
		
		gui.Elements[0].rect = targetRect;
		
		// The break is needed because a List enumerator throws if the loop continues after Remove.
		foreach(GUIToUpdateStruct cur in GuisToUpdate)
		{
			if(cur.guiToUpdate == gui)
			{
				GuisToUpdate.Remove(cur);
				break;
			}
		}
		
		gui.enabled = true;
		GuisToUpdate.Add(new GUIToUpdateStruct(gui, type,
		                                       new Rect(0, 0,
		                                                gui.Elements[0].rect.width,
		                                                gui.Elements[0].rect.height)
		                                        ));
	}
	
	/// <summary>
	/// Queues a slide to the off-screen rect on the chosen side; the panel stays enabled until
	/// UpdateGUIShowing reaches the target.
	/// </summary>
	private void HideGUI(CustomGUIComposer gui, guiShowHideType type = guiShowHideType.fromTop)
	{
		Rect targetRect;
		if(type == guiShowHideType.fromTop)
		{
			targetRect = new Rect(0, -gui.Elements[0].rect.height, 
			                      gui.Elements[0].rect.width,
			                      gui.Elements[0].rect.height);
		}else
		if(type == guiShowHideType.fromBottom)
		{
			targetRect = new Rect(0, gui.Elements[0].rect.height,
			                      gui.Elements[0].rect.width,
			                      gui.Elements[0].rect.height);
		}else
		if(type == guiShowHideType.fromLeft)
		{
			targetRect = new Rect(-gui.Elements[0].rect.width, 0,
			                      gui.Elements[0].rect.width,
			                      gui.Elements[0].rect.height);
		}else
		{
			targetRect = new Rect(gui.Elements[0].rect.width, 0,
			                      gui.Elements[0].rect.width,
			                      gui.Elements[0].rect.height);
		}
		
		foreach(GUIToUpdateStruct cur in GuisToUpdate)
		{
			if(cur.guiToUpdate == gui)
			{
				GuisToUpdate.Remove(cur);
				break;
			}
		}
		GuisToUpdate.Add(new GUIToUpdateStruct(gui, type,
		                                       targetRect)
		                                       );
	}
	
	/// <summary>
	/// Moves every queued panel one step per frame; at most one finished entry is removed per
	/// frame, because the removal is followed by a break.
	/// </summary>
	private void UpdateGUIShowing()
	{
		foreach(GUIToUpdateStruct cur in GuisToUpdate)
		{
			// Velocity restarts at zero each frame, so each call moves a fraction of the remaining
			// distance that depends on frame time.
			Vector3 v = Vector3.zero;
			Vector3 curPos = new Vector3(cur.guiToUpdate.Elements[0].rect.x, cur.guiToUpdate.Elements[0].rect.y);
			Vector3 targetPos = new Vector3(cur.target.x, cur.target.y);
			Vector3 newPos = Vector3.SmoothDamp(curPos, targetPos, ref v, menuShowSpeed);
			
			cur.guiToUpdate.Elements[0].rect.x = newPos.x;
			cur.guiToUpdate.Elements[0].rect.y = newPos.y;
			
			// Within 0.2 units the panel snaps to the target, and a target other than (0,0) is a
			// hide, so the composer is disabled.
			if(Vector3.Distance(newPos, targetPos) < 0.2f)
			{
				cur.guiToUpdate.Elements[0].rect = cur.target;
				if((cur.target.x != 0) || (cur.target.y != 0))
				{
					cur.guiToUpdate.enabled = false;
				}
				GuisToUpdate.Remove(cur);
				break;
			}
		}
	}
	
	private void Update()
	{
		UpdateGUIShowing();
		
		if(upgradeTreeGUI.enabled)
		{
			upgradeTreeGUI.GetGUIElementByName("frm_Money").text = ("$ " + player.money.ToString());
			
			// Blink cycle: the label shows for 2 s, is blanked with spaces for 0.2 s, then
			// returns.
			if((dispTime != -1f) && ((Time.time - dispTime) > 2))
			{
				btn_GetCredits.text = "           ";
				dispTime = -1f;
				hidTime = Time.time;
			}
			if((hidTime != -1f) && ((Time.time - hidTime) > 0.2f))
			{
				btn_GetCredits.isEnabled = true;
				btn_GetCredits.text = "get credits";
				hidTime = -1f;
				dispTime = Time.time;
			}
		}
		
		// Map points are hit with a zero-length 2D ray at the tap position.
		if((state == MainMenuState.map) && (Input.GetMouseButtonUp(0)))
		{
			RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
			if(hit.collider != null)
			{
				// The last character of the collider name is parsed as a digit and used as the
				// Texts index, so point names must end in 0–9.
				int itemIndx = int.Parse(hit.collider.name.Substring(hit.collider.name.Length-1, 1));
				
				lvlDescriptionGUI.GetGUIElementByName("frm_lvlDescriptionWindow").text = Texts[itemIndx];
				
				HideGUI(mapGUI, guiShowHideType.fromTop);
				ShowGUI(lvlDescriptionGUI, guiShowHideType.fromBottom);
				// Leaving map state ignores further taps until OnLvlDescriptionClose restores map.
				state = MainMenuState.showMap;
			}
		}
	}
	
	public GameObject[]		map_Points;
	public Transform		map_Path;
	public float[]			mapPathPercentage;
	private float			mapPathPercent;
	public Transform		traectory;
	public SpriteRenderer	shipPoint;
	/// <summary>
	/// Animates the step from the previous map point to the current one, then opens that location's
	/// description. It expects a stage of at least 21, so the previous index (stage-1)/metr_looses
	/// - 1 is not negative.
	/// </summary>
	private IEnumerator ShowMap()
	{
		// Starts the path at the previous location's fraction and the previous point fully opaque.
		map_Path.renderer.material.SetFloat("_CutOut", mapPathPercentage[(((player.stage-1) / metr_looses) - 1)]);
		map_Points[(((player.stage-1) / metr_looses) - 1)].GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
		Color col0 = new Color(1, 1, 1, 1);
		SpriteRenderer sp0 = map_Points[(((player.stage-1) / metr_looses) - 1)].GetComponent<SpriteRenderer>();
		sp0.color = col0;
		
		Color col1 = new Color(1, 1, 1, 0);
		// The first two SpriteRenderers on the new point, its own or its children's, start
		// transparent and fade in together.
		SpriteRenderer[] sp1 = map_Points[(((player.stage-1) / metr_looses))].GetComponentsInChildren<SpriteRenderer>();
		sp1[0].color = col1;
		sp1[1].color = col1;
		
		yield return new WaitForSeconds(1);
		
		bool shitHappens = true;
		float pos = map_Path.renderer.material.GetFloat("_CutOut");
		
		// Each 0.04 s step advances the path by 0.005 up to its target, fades the old point by 0.1
		// and raises the new one by 0.1; the loop ends when no part changed.
		while(shitHappens)
		{
			shitHappens = false;
			if(pos < mapPathPercentage[(((player.stage-1) / metr_looses))])
			{
				pos += 0.005f;
				map_Path.renderer.material.SetFloat("_CutOut", Mathf.Min(mapPathPercentage[(((player.stage-1) / metr_looses))], pos));
				shitHappens = true;
			}
			// The starting point, index 0, is not faded out.
			if((((player.stage-1) / metr_looses) - 1) != 0)
			{//there is no point for 0 lvl
				if(col0.a > 0)
				{
					col0.a -= 0.1f;
					sp0.color = col0;
					shitHappens = true;
				}
			}
			if(col1.a < 1)
			{
				col1.a += 0.1f;
				sp1[0].color = col1;
				sp1[1].color = col1;
				shitHappens = true;
			}
			
			yield return new WaitForSeconds(0.04f);
		}
		
		lvlDescriptionGUI.GetGUIElementByName("frm_lvlDescriptionWindow").text = Texts[((player.stage-1)) / metr_looses];
		ShowGUI(lvlDescriptionGUI, guiShowHideType.fromBottom);
	}
	
	/// <summary>
	/// Intro comic: zooms to size 5 at (0,5), fades in Texts[0], holds it, then glides back to the
	/// start view while the ship trajectory draws, and ends on the map.
	/// </summary>
	private IEnumerator ShowComics()
	{
		Camera cam = Camera.main;
		tapToSkip.gameObject.SetActive(true);
		// The current camera size and position are saved as the view to return to after the zoomed
		// opening.
		float targetCamSize = cam.orthographicSize;
		float camSizeChangeSpeed = 0;
		Vector3 targetCamPos = cam.gameObject.transform.position;
		Vector3 camMoveSpeed = Vector3.zero;
		
		cam.orthographicSize = 5;
		cam.gameObject.transform.position = new Vector3(0, 5, -10);
		
		float smooth = 1;
		
		startTextMesh.text = Texts[0];
		Color col = startTextMesh.color;
		col.a = 0;
		// Fades in by 0.01 per 0.01 s wait (at least 1 s); any key jumps straight to full opacity.
		while(col.a < 1)
		{
			col.a += 0.01f / smooth;
			startTextMesh.color = col;
			tapToSkip.color = col;
			
			if(Input.anyKeyDown)
			{
				col.a = 1;
				startTextMesh.color = col;
				tapToSkip.color = col;
				break;
			}
			yield return new WaitForSeconds(0.01f);
		}
		
		// Holds the text for up to 15 s or until any key is pressed.
		float t = Time.time;
		while(((Time.time - t) < 15f))
		{
			if(Input.anyKeyDown)
			{
				break;
			}
			yield return 0;
		}
		
		tapToSkip.gameObject.SetActive(false);
		
		col = shipPoint.color;
		col.a = 0;
		shipPoint.gameObject.SetActive(true);
		
		while(col.a < 1)
		{
			col.a += (1f / smooth) * 0.04f;
			shipPoint.color = col;
			yield return new WaitForSeconds(0.01f);
		}
		
		col = startTextMesh.color;
		float traectoryPerc = 0;
		
		
		// Runs until the camera is back within 0.1 of the saved height and size and the trajectory
		// is fully drawn.
		while((cam.gameObject.transform.position.y > targetCamPos.y + 0.1f) ||
		      (cam.orthographicSize < targetCamSize - 0.1f) || (traectoryPerc < 1))
		{
			col.a -= 0.03f;
			startTextMesh.color = col;
			tapToSkip.color = col;
			
			cam.orthographicSize = Mathf.SmoothDamp(cam.orthographicSize, targetCamSize, ref camSizeChangeSpeed, smooth, Mathf.Infinity, Time.deltaTime);
			cam.gameObject.transform.position = Vector3.SmoothDamp(cam.gameObject.transform.position, targetCamPos, ref camMoveSpeed, smooth, Mathf.Infinity, Time.deltaTime);
			
			// The trajectory grows at 0.45 per second, so the loop lasts at least about 2.2 s.
			traectoryPerc += ((1f / smooth) * Time.deltaTime * 0.45f);
			traectory.renderer.material.SetFloat("_CutOut", traectoryPerc);
			
			yield return 0;
		}
		
		ShowGUI(mapGUI, guiShowHideType.fromTop);
		state = MainMenuState.map;
		
		// Map input is active before this fade; the trajectory and ship lose 0.05 alpha per step,
		// about 20 steps.
		col = traectory.renderer.material.color;
		while(col.a > 0)
		{
			col.a -= (menuShowSpeed / smooth);
			traectory.renderer.material.color = col;
			shipPoint.color = col;
			yield return new WaitForSeconds(0.01f);
		}
	}
	
	/// <summary>
	/// Enables only the group whose name matches the pressed button, and clears the selection,
	/// price and description.
	/// </summary>
	private void OnSelectCategory(CustomGUIElement element)
	{
		upgradeTreeGUI.GetGUIElementByName("grp_PWNodes").isEnabled = element.name == "btn_PWNodes";
		upgradeTreeGUI.GetGUIElementByName("grp_SWNodes").isEnabled = element.name == "btn_SWNodes";
		upgradeTreeGUI.GetGUIElementByName("grp_DefNodes").isEnabled = element.name == "btn_DefNodes";
		
		if(selectedNode != null)
		{
			selectedNode.toggleState = false;
		}
		
		selectedNode = null;
		selectedProp = null;
		
		upgradeTreeGUI.GetGUIElementByName("lbl_Price").text = string.Empty;
		upgradeTreeGUI.GetGUIElementByName("frm_Description").text = "Description";
		
		// Category buttons and groups share a suffix: "btn_SWNodes" becomes "grp_SWNodes".
		currentCategory = element.name.Replace("btn", "grp");
		CheckTreeNodes(currentCategory);
		
		AudioTools.PlaySound(audioSourceSounds, clickItemSound);
	}

	/// <summary>
	/// Fills price and description for the picked node; it is also called after an upgrade to show
	/// the new level.
	/// </summary>
	private void OnTNSelected(CustomGUIElement element)
	{
		selectedNode = element;
		
		if(selectedNode != null)
		{
			string propName = selectedNode.name.Replace("tn_", string.Empty);
			selectedProp = player.GetPropByName(propName);
		}else
		{
			selectedProp = null;
		}
		
		if(selectedProp != null)
		{
			if(!player.isPropLocked(selectedProp))
			{
				if((selectedProp.maxLevel > 0) && (selectedProp.level >= selectedProp.maxLevel))
				{
					upgradeTreeGUI.GetGUIElementByName("lbl_Price").text = string.Empty;
				}else
				{
					upgradeTreeGUI.GetGUIElementByName("lbl_Price").text = ("$" + selectedProp.CurPrice);
				}
				
				// Only properties with a single value show current and next values, using the unit
				// from the first Math entry.
				string add = "\n";
				if(selectedProp.GetValues(false).Length == 1)
				{
					add += "current:" + selectedProp.GetValues(false)[0] + selectedProp.Math[0].measure +
						"; next:" + selectedProp.GetValues(true)[0] + selectedProp.Math[0].measure;
				}
				
				// At the cap, the next value is replaced by a max-level note.
				if((selectedProp.maxLevel != 0) && (selectedProp.level >= selectedProp.maxLevel))
				{
					if(selectedProp.GetValues(false).Length != 1)
					{
						add = "\n<color=#00ee00ff>Max level achieved.</color>";
					}else
					{
						add = "\ncurrent:" + selectedProp.GetValues(false)[0] + selectedProp.Math[0].measure +
							" <color=#00ee00ff>Max level achieved.</color>";
					}
				}
				
				upgradeTreeGUI.GetGUIElementByName("frm_Description").text = (selectedProp.description + add);
			}else
			{
				upgradeTreeGUI.GetGUIElementByName("lbl_Price").text = string.Empty;
				string requiredProps = string.Empty;
				// Lists each requirement as its node's label with runs of spaces removed, followed
				// by the needed value.
				foreach(KeyValuePair<string, string> pair in player.getLockPropsMap(selectedProp))
				{
					requiredProps += upgradeTreeGUI.GetGUIElementByName("tn_" + pair.Key).text.Replace("   ", " ").Replace("  ", string.Empty) + "=" + pair.Value + "; ";
				}
				upgradeTreeGUI.GetGUIElementByName("frm_Description").text = (selectedProp.description + "\nneed: <color=#ff0000ff>" + requiredProps + "</color>");
			}
		}else
		{
			upgradeTreeGUI.GetGUIElementByName("lbl_Price").text = string.Empty;
			upgradeTreeGUI.GetGUIElementByName("frm_Description").text = string.Empty;
		}
		
		AudioTools.PlaySound(audioSourceSounds, clickItemSound);
	}

	/// <summary>
	/// Resets the tree to the power-weapon tab before hiding it, so the next opening starts there.
	/// </summary>
	private void OnMapPressed(CustomGUIElement element)
	{
		AudioTools.PlaySound(audioSourceSounds, clickItemSound);
		
		upgradeTreeGUI.GetGUIElementByName("btn_PWNodes").toggleState = true;
		OnSelectCategory(upgradeTreeGUI.GetGUIElementByName("btn_PWNodes"));
		
		HideGUI(upgradeTreeGUI, guiShowHideType.fromTop);
		ShowGUI(mapGUI, guiShowHideType.fromTop);
		state = MainMenuState.map;
	}
	
	/// <summary>
	/// The upgrade is refused if nothing is selected, the node is locked, money is short, or the
	/// cap is reached.
	/// </summary>
	private void OnUpgradePressed(CustomGUIElement element)
	{
		if(selectedProp == null)
		{
			return;
		}
		
		if(selectedNode.isLocked)
		{
			return;
		}
		
		if(selectedProp.CurPrice > player.money)
		{
			return;
		}
		
		if((selectedProp.maxLevel > 0) && (selectedProp.level >= selectedProp.maxLevel))
		{
			return;
		}
		
		// Money is deducted before the level rises, then the tree labels and description are
		// rebuilt from the new level.
		player.SetMoney(player.money - selectedProp.CurPrice);
		
		player.SetPropLevel(selectedProp, selectedProp.level + 1);

		CheckTreeNodes(currentCategory);
		
		OnTNSelected(selectedNode);
		
		AudioTools.PlaySound(audioSourceSounds, upgradeClickSound);
	}
	
	/// <summary>
	/// Scene 1 is loaded; coming back to this scene goes through Start's return branch.
	/// </summary>
	private void OnContinuePressed(CustomGUIElement element)
	{
		AudioTools.PlaySound(audioSourceSounds, clickItemSound);
		upgradeTreeGUI.enabled = false;
		LoadingScreen.SetActive(true);
		Application.LoadLevel(1);
	}
	
	/// <summary>
	/// Refreshes store labels and starts the store's background billing service before the panel
	/// slides in; store errors are ignored.
	/// </summary>
	private void OnGetCreditsPressed(CustomGUIElement element)
	{
		AudioTools.PlaySound(audioSourceSounds, clickItemSound);

		try
		{
			RefreshStoreGUI();
			
			SoomlaStore.StartIabServiceInBg();
		}catch{}
		
		ShowGUI(getCreditsGUI, guiShowHideType.fromTop);
	}
	
	/// <summary>
	/// Stops the background billing service started in OnGetCreditsPressed.
	/// </summary>
	private void OnCreditsClose(CustomGUIElement element)
	{
		try
		{
			SoomlaStore.StopIabServiceInBg();
		}catch{}
		
		AudioTools.PlaySound(audioSourceSounds, clickItemSound);
		
		HideGUI(getCreditsGUI, guiShowHideType.fromTop);
	}
	
	/// <summary>
	/// The last character of the button name selects the item: "btn_Buy_3" buys CREDITS_PACK_3, and
	/// '5' buys no_ads.
	/// </summary>
	private void OnBuyCredits(CustomGUIElement element)
	{
		AudioTools.PlaySound(audioSourceSounds, clickItemSound);

		try
		{
			string str;
			char a = element.name[element.name.Length - 1];
			if(a != '5')
			{
				str = "CREDITS_PACK_" + element.name[element.name.Length-1];
			}else
			{
				str = "no_ads";
			}
			
			StoreInventory.BuyItem(str);
			
		}catch{}
	}
	
	private void OnMainMenuPressed(CustomGUIElement element)
	{
		AudioTools.PlaySound(audioSourceSounds, clickItemSound);
		
		HideGUI(mapGUI, guiShowHideType.fromTop);
		ShowGUI(mainMenuGUI, guiShowHideType.fromRight);
		state = MainMenuState.mainMenu;
	}
	
	private void OnPlayPressed(CustomGUIElement element)
	{
		AudioTools.PlaySound(audioSourceSounds, clickItemSound);
		
		HideGUI(mapGUI, guiShowHideType.fromTop);
		ShowGUI(upgradeTreeGUI, guiShowHideType.fromTop);
		state = MainMenuState.upgradeTree;
	}
	
	/// <summary>
	/// The comic plays once per process run; later presses go straight to the map.
	/// </summary>
	private void OnStartGame()
	{
		AudioTools.PlaySound(audioSourceSounds, clickItemSound);
		HideGUI(mainMenuGUI, guiShowHideType.fromRight);
		
		if(!comicsPlaied)
		{
			state = MainMenuState.comics;
			StartCoroutine(ShowComics());
		}else
		{
			ShowGUI(mapGUI, guiShowHideType.fromTop);
			state = MainMenuState.map;
		}
		
		comicsPlaied = true;
	}

	/// <summary>
	/// Opens the store page for the id read from the BundleID resource.
	/// </summary>
	private void OnRateGame()
	{
		AudioTools.PlaySound(audioSourceSounds, clickItemSound);
		Application.OpenURL("market://details?id=" + bundleID.bundleID);
	}
	
	private void OnExitGame()
	{
		Application.Quit();
	}
	
	/// <summary>
	/// Toggles the global listener volume and stores the choice on the player; Start reapplies it
	/// on the next load.
	/// </summary>
	private void OnSoundChanged(CustomGUIElement element)
	{
		AudioTools.PlaySound(audioSourceSounds, clickItemSound);
	
		if(!player.muteSound)
		{
			settingsGUI.GetGUIElementByName("lbl_SoundOn").text = "off";
			AudioListener.volume = 0;
			player.MuteSound(true);
		}else
		{
			settingsGUI.GetGUIElementByName("lbl_SoundOn").text = "on";
			AudioListener.volume = 1;
			player.MuteSound(false);
		}
	}
	
	/// <summary>
	/// Music is muted on its own source, because that source ignores the listener volume.
	/// </summary>
	private void OnMusicChanged(CustomGUIElement element)
	{
		AudioTools.PlaySound(audioSourceSounds, clickItemSound);
	
		if(!player.muteMusic)
		{
			settingsGUI.GetGUIElementByName("lbl_MusicOn").text = "off";
			audioSourseMusic.mute = true;
			player.MuteMusic(true);
		}else
		{
			settingsGUI.GetGUIElementByName("lbl_MusicOn").text = "on";
			audioSourseMusic.mute = false;
			player.MuteMusic(false);
		}
	}
	
	/// <summary>
	/// Resets progress and reloads scene 0 with exitGamePressed set, so Start's return branch lands
	/// on the main menu.
	/// </summary>
	private void OnFinBack(CustomGUIElement element)
	{
		player = Player.ResetPlayerProgress();

		exitGamePressed = true;
		locationChanged = false;
		LoadingScreen.SetActive(true);
		Application.LoadLevel(0);
	}
	
	/// <summary>
	/// Restores map state so taps on points are handled again.
	/// </summary>
	void OnLvlDescriptionClose(CustomGUIElement element)
	{
		AudioTools.PlaySound(audioSourceSounds, clickItemSound);
		HideGUI(lvlDescriptionGUI, guiShowHideType.fromBottom);
		ShowGUI(mapGUI, guiShowHideType.fromTop);
		state = MainMenuState.map;
	}
	
	/// <summary>
	/// Always restarts the tutorial at page one.
	/// </summary>
	void OnShowTutorial(CustomGUIElement element)
	{
		AudioTools.PlaySound(audioSourceSounds, clickItemSound);
		
		tutorials[0].isEnabled = true;
		tutorials[1].isEnabled = false;
		tutorials[2].isEnabled = false;
		
		HideGUI(mapGUI, guiShowHideType.fromTop);
		ShowGUI(tutorialGUI, guiShowHideType.fromBottom);
		state = MainMenuState.tutorial;
	}
	
	void OnTutorialSkip(CustomGUIElement element)
	{
		AudioTools.PlaySound(audioSourceSounds, clickItemSound);
		
		HideGUI(tutorialGUI, guiShowHideType.fromBottom);
		ShowGUI(mapGUI, guiShowHideType.fromTop);
		state = MainMenuState.map;
	}
	
	/// <summary>
	/// Advances to the next page, wrapping from page three back to page one.
	/// </summary>
	void OnTutorialNext(CustomGUIElement element)
	{
		AudioTools.PlaySound(audioSourceSounds, clickItemSound);
		
		if(tutorials[0].isEnabled)
		{
			tutorials[0].isEnabled = false;
			tutorials[1].isEnabled = true;
		}else
		if(tutorials[1].isEnabled)
		{
			tutorials[1].isEnabled = false;
			tutorials[2].isEnabled = true;
		}else
		if(tutorials[2].isEnabled)
		{
			tutorials[2].isEnabled = false;
			tutorials[0].isEnabled = true;
		}
	}
	
	void OnShowSettings(CustomGUIElement element)
	{
		AudioTools.PlaySound(audioSourceSounds, clickItemSound);
		
		ShowGUI(settingsGUI, guiShowHideType.fromBottom);
	}
	
	/// <summary>
	/// The chosen quality applies to textures only when settings close, not on each change.
	/// </summary>
	void OnSettingsClose(CustomGUIElement element)
	{
		AudioTools.PlaySound(audioSourceSounds, clickItemSound);
		
		QualitySettings.masterTextureLimit = player.quality;
		
		HideGUI(settingsGUI, guiShowHideType.fromBottom);
		state = MainMenuState.mainMenu;
	}

	/// <summary>
	/// Steps quality toward higher detail (2, 1, 0) and wraps back to 2 below zero or below
	/// MaxQuality. With MaxQuality 1 it cycles 2, 1, 2.
	/// </summary>
	void OnQualityChanged(CustomGUIElement element)
	{
		AudioTools.PlaySound(audioSourceSounds, clickItemSound);
		player.SetQuality(player.quality - 1);
		if(player.quality < 0)
		{
			player.SetQuality(2);
		}else
		if(player.quality < MaxQuality)
		{
			player.SetQuality(2);
		}
		
		if(player.quality == 0)
		{
			settingsGUI.GetGUIElementByName("lbl_QualityOn").text = "high";
		}else
		if(player.quality == 1)
		{
			settingsGUI.GetGUIElementByName("lbl_QualityOn").text = "mid";
		}else
		if(player.quality == 2)
		{
			settingsGUI.GetGUIElementByName("lbl_QualityOn").text = "low";
		}
	}
	
	void OnResetGameProgress(CustomGUIElement element)
	{
		AudioTools.PlaySound(audioSourceSounds, clickItemSound);
		ShowGUI(confirmPesetProgressGUI, guiShowHideType.fromTop);
	}
	
	/// <summary>
	/// Confirming reuses the ending screen's reset path.
	/// </summary>
	void OnConfirmResetGamePeogress(CustomGUIElement element)
	{
		AudioTools.PlaySound(audioSourceSounds, clickItemSound);
		HideGUI(confirmPesetProgressGUI, guiShowHideType.fromTop);
		
		OnFinBack(element);
	}
	
	void OnConfirmResetGamePeogressNot(CustomGUIElement element)
	{
		AudioTools.PlaySound(audioSourceSounds, clickItemSound);
		HideGUI(confirmPesetProgressGUI, guiShowHideType.fromTop);
	}
	
	/// <summary>
	/// Opens the level panel only when SystemInfo.deviceUniqueIdentifier equals one of the four
	/// listed strings; on any other device nothing happens.
	/// </summary>
	void OnShowLevel(CustomGUIElement elemen)
	{
		if((SystemInfo.deviceUniqueIdentifier == "TEST_DEVICE_ID_1") ||
		   (SystemInfo.deviceUniqueIdentifier == "TEST_DEVICE_ID_2")
		   ||(SystemInfo.deviceUniqueIdentifier == "TEST_DEVICE_ID_3")
		   || (SystemInfo.deviceUniqueIdentifier == "TEST_DEVICE_ID_4")
		)
		{
			ShowGUI(levelGUI, guiShowHideType.fromTop);
			try
			{
				analytics.LogEvent("###", "show", string.Empty, 0);
			}
			catch{}
		}
	}
	
	/// <summary>
	/// Money and stage change only when their text parses as an integer; scene 0 then reloads into
	/// the main menu through exitGamePressed.
	/// </summary>
	void OnLevelApply(CustomGUIElement element)
	{
		int money = 0;
		if(int.TryParse(levelGUI.GetGUIElementByName("txt_Money").text, out money))
		{
			player.SetMoney(money);
		}
		
		int level = 1;
		if(int.TryParse(levelGUI.GetGUIElementByName("txt_Level").text, out level))
		{
			player.SetStage(level);
		}
		
		try
		{
			analytics.LogEvent("###", "apply", string.Empty, 0);
		}
		catch{}
		
		exitGamePressed = true;
		Application.LoadLevel(0);
	}
	
	void OnLevelCancel(CustomGUIElement element)
	{
		HideGUI(levelGUI, guiShowHideType.fromTop);
	}
}
