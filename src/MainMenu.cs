/*
 * Drives the main menu scene. On Start it fits the orthographic camera to the screen, restores
 * music, sound and texture quality from the player, builds the upgrade tree and the progress map,
 * and hides every child. It then picks a panel from the static gameStarted, companyFin and
 * locationChanged flags. The first start press runs the ShowComics intro, and a changed location
 * runs ShowMap, which ends by opening the level description through OnMapPointClick. The upgrade
 * handlers share selectedTreeNode: ToggleUpgradeTreeNode sets it, OnUpgradePressed spends money on
 * it, and weapon switches or back presses clear it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using Facebook.Unity;


public class MainMenu : MonoBehaviour
{
	/// <summary>
	/// Static, so it keeps its value across scene loads; it is set on the first start press, and
	/// after that coming back to this scene skips the main menu and the intro.
	/// </summary>
	public static bool gameStarted = false;
	GUI_ScrollRectSnapping uTreeScrollArea;
	Text moneyTextBox;
	Text upgradeDescrTextBox;
	ScrollRect upgradeDescrScroll;
	Text upgradePriceTextBox;
	Text curLevelTextBox;
	ToggleGroup uTreeToggleGroup;
	Toggle PrimeWeaponToggle;

	Player player;
	LanguageSet language;
	PlayerPropertyUI selectedTreeNode;

	/// <summary>
	/// Read once in Start: locationChanged is cleared there after it starts ShowMap, and companyFin
	/// sends the player straight to the buttons panel.
	/// </summary>
	public static bool locationChanged;
	public static bool companyFin;
	/// <summary>
	/// Set only by ShowMap at company stages 21, 31 and 41; until then ShowShareProposal does
	/// nothing.
	/// </summary>
	bool showProposal;

	public Canvas canvas;

	public GUI_Animator 
		gui_mainMenu,
		gui_buttons,
		gui_UpgradeTree,
		gui_Settings,
		gui_LevelDescription;

	public GameObject
		gui_LoadingScreenPrefab,
		gui_StartPlane,
		gui_OnLineShop;

	public GUI_Animator gui_SharePurposal;

	public Transform map_Path;
	/// <summary>
	/// One cutout value per ten stages, indexed by (stage - 1) / 10; stage 25 gives index 2.
	/// </summary>
	public float[] mapPathPercentage;
	public GameObject[] map_Points;
	float mapPathPercent;
	/// <summary>
	/// While this or showingComics is true, OnMapPointClick ignores clicks so the level panel can't
	/// open during an animation.
	/// </summary>
	bool showingMap;

	public TextMesh tapToSkip, startTextMesh;

	public Transform shipTraectory;
	public SpriteRenderer shipPoint;

	bool showingComics;

	int MaxQuality;

	/// <summary>
	/// Start deactivates these children again after SetUpUpgradeTree has run, because the plain
	/// GetComponentsInChildren in UpdateTreeNodes finds only components on active objects.
	/// </summary>
	void Awake()
	{
		// to place scripts of enabled scene objects at the right moment
		for ( int i = 0 ; i < transform.childCount; i ++ )
			transform.GetChild( i ).gameObject.SetActive( true );
	}

	void Start()
	{
		// k is the aspect ratio, and an orthographic size of 10 / k keeps the visible half-width
		// at 10 world units; at 1920x1080, k is about 1.78 and the size about 5.63, and the camera
		// is raised so the bottom edge of the view sits at y = -10.
		float k = 1.0f * Screen.width / (1.0f * Screen.height);
		Camera.main.orthographicSize = 10.0f / k;
		Camera.main.transform.position = new Vector3(0, -10 + Camera.main.orthographicSize, -10);
		player = Player.curPlayerInstance;
		language = LanguageSet.instance;

		if ( canvas.transform.FindDeepChild("cb_Language") != null )
		{
			gui_ComboBox cBox = canvas.transform.FindDeepChild("cb_Language").GetComponent<gui_ComboBox>();
			if ( cBox != null )
			{
				foreach ( string s in language.AvailableLanguages )
					cBox.AddItem( s, string.Empty );
				cBox.SetSelectedItem( language.currentLanguage );
			}
		}

		// music && sound
		GetComponent<AudioSource>().ignoreListenerVolume = true;
		// The music source ignores listener volume, so setting AudioListener.volume to 0 for muted
		// sound leaves the music alone; the music is muted through aSource.mute instead.
		AudioSource aSource = GetComponent<AudioSource>();
		bool toggle = player.muteMusic;
		canvas.transform.FindDeepChild("tgl_Music").GetComponent<Toggle>().isOn = toggle;
		aSource.mute = toggle;
		canvas.transform.FindDeepChild("tgl_Sound").GetComponent<Toggle>().isOn = player.muteSound;
		AudioListener.volume = player.muteSound ? 0 : 1;

		// quality
		if ( PlayerPrefs.HasKey(player.playerName + "_quality") )
			QualitySettings.masterTextureLimit = player.quality;
		else
		{
			// need to set initial quality and choose a appropriate one
			if ( Screen.height >= 1024 || Screen.width >= 1024 )
				MaxQuality = 0;
			else if ( Screen.height > 512 || Screen.width > 512 )
				MaxQuality = 1;
			else
				MaxQuality = 2;
			
			// On first run the value comes from the larger screen side: 1024 or more gives 0, more
			// than 512 gives 1, otherwise 2. Used as masterTextureLimit, 0 keeps full-size
			// textures and each step halves them, so an 800x480 screen gets 1 (half size).
			player.SetQuality(MaxQuality);
			QualitySettings.masterTextureLimit = player.quality;
		}
		if ( canvas.transform.FindDeepChild("cb_Quality") != null )
		{
			gui_ComboBox cBox = canvas.transform.FindDeepChild("cb_Quality").GetComponent<gui_ComboBox>();
			if ( cBox != null )
			{
				// The items are added in high, medium, low order so each index equals the texture
				// limit value; OnQualityChanged passes selectedIndex straight to SetQuality and
				// depends on this order.
				cBox.AddItem( language.GetUIData("quality_high", string.Empty), "quality_high" );
				cBox.AddItem( language.GetUIData("quality_medium", string.Empty), "quality_medium" );
				cBox.AddItem( language.GetUIData("quality_low", string.Empty), "quality_low" );
				cBox.SetSelectedItem( player.quality );
			}
		}

		// upgrade tree
		SetUpUpgradeTree();
		SetUpMap();

		// Hides every panel after setup; only the start plane, and then the panel chosen below,
		// are turned back on.
		for ( int i = 0 ; i < transform.childCount; i ++ )
			transform.GetChild( i ).gameObject.SetActive( false );

		gui_StartPlane.SetActive(true);

		// Each shop button stays hidden once its PlayerPrefs key exists, meaning the reward or
		// purchase has already been applied.
		gui_OnLineShop.transform.FindDeepChild("btn_facebook").gameObject.SetActive(!PlayerPrefs.HasKey("SocialCompleted"));
		gui_OnLineShop.transform.FindDeepChild("btn_noads").gameObject.SetActive(!PlayerPrefs.HasKey("AdsDisabled"));

		// Branch order: a fresh session shows the main menu, a finished campaign shows the
		// buttons, a changed location plays the map animation, and any other return shows an
		// interstitial ad (unless ads are disabled) and the upgrade tree.
		if ( !gameStarted )
			gui_mainMenu.Show();
		else if ( companyFin )
		{
			Destroy(gui_StartPlane);
			gui_buttons.Show();
		}
		else if ( locationChanged )
		{
			Destroy(gui_StartPlane);
			locationChanged = false;
			StartCoroutine(ShowMap());
		}
		else
		{
			if (!PlayerPrefs.HasKey ("AdsDisabled"))
				AdsManager.ShowInterstitial ();
			Destroy(gui_StartPlane);
			gui_UpgradeTree.Show();
		}
	}

	void Update()
	{
		// Rewritten every frame, so money changed by the share reward or a purchase shows up
		// without an explicit refresh.
		moneyTextBox.text = "$" + player.money.ToString();
	}

	/// <summary>
	/// The popup shows only when sharing isn't done yet, the player hasn't turned it off, and
	/// ShowMap has set showProposal.
	/// </summary>
	public void ShowShareProposal()
	{
		if ( PlayerPrefs.HasKey("SocialCompleted") )
			return;

		if ( PlayerPrefs.HasKey("DontShowProposal") )
			return;

		if ( !showProposal )
			return;

		gui_SharePurposal.Show();
	}

	public void NeverShowProposalAgain() 
	{
		PlayerPrefs.SetString("DontShowProposal", "true");
	}

	/// <summary>
	/// Nothing happens if the SDK isn't initialized. If the player isn't logged in, it logs in
	/// first and HandleLoginResult starts the share; otherwise it shares at once.
	/// </summary>
	public void OnShareFacebook()
	{
		if ( PlayerPrefs.HasKey("SocialCompleted") )
			return;

		if (FB.IsInitialized)
		{
			if (!FB.IsLoggedIn)
			{
				List<string> permissions = new List<string>();
				permissions.Add("public_profile");
				permissions.Add("email");
				permissions.Add("user_friends");
				FB.LogInWithReadPermissions( permissions, HandleLoginResult );
			}
			else
			{
				FB.ShareLink(
					new System.Uri("http://www.game-studio.example/alienbugsdefender/"),
					"Alien Bugs Defender",
					string.Empty,
					new System.Uri("http://www.game-studio.example/abd_promo.jpg"),
					HandleShareResult);
			}
		}
			
	}

	/// <summary>
	/// An error shows the purchase message window with empty text, a cancel does nothing, and only
	/// a non-empty raw result goes on to the share.
	/// </summary>
	void HandleLoginResult(IResult result)
	{
		if (result == null)
			return;
		if (!string.IsNullOrEmpty(result.Error))
			MyIAPManager.instance.ShowIAPMessageWindow( string.Empty );
		else if (result.Cancelled)
			return;
		else if (!string.IsNullOrEmpty(result.RawResult))
		{
			FB.ShareLink(
				new System.Uri("http://www.game-studio.example/alienbugsdefender/"),
				"Alien Bugs Defender",
				string.Empty,
				new System.Uri("http://www.game-studio.example/abd_promo.jpg"),
				HandleShareResult);
		}
	}

	void HandleShareResult(IResult result)
	{
		if ( result == null )
			return;
		if (!string.IsNullOrEmpty(result.Error))
			MyIAPManager.instance.ShowIAPMessageWindow( string.Empty );
		else if (result.Cancelled)
			return;
		else if (!string.IsNullOrEmpty(result.RawResult))
		{
			// The reward of 1000 is given only after a share succeeds. SocialCompleted then blocks
			// any further share and proposal, hides the shop button, and the session is logged out
			// and the SDK's plugin object destroyed.
			player.SetMoney( player.money + 1000 );
			PlayerPrefs.SetString("SocialCompleted", "completed");

			gui_OnLineShop.transform.FindDeepChild("btn_facebook").gameObject.SetActive(false);

			FB.LogOut();
			GameObject fobj = GameObject.Find("UnityFacebookSDKPlugin");
			if ( fobj != null )
				Destroy( fobj );
		}
	}

	/// <summary>
	/// Finds and caches the tree's UI references by child name. Update reads moneyTextBox, so this
	/// has to run in Start before the first frame.
	/// </summary>
	void SetUpUpgradeTree()
	{
		uTreeScrollArea = gui_UpgradeTree.transform.FindDeepChild("uTree_Scroll View").GetComponent<GUI_ScrollRectSnapping>();
		moneyTextBox = gui_UpgradeTree.transform.FindDeepChild("txt_PlayerMoney").GetComponent<Text>();
		upgradeDescrTextBox = gui_UpgradeTree.transform.FindDeepChild("txt_UpgradeDescription").GetComponent<Text>();
		upgradeDescrScroll = gui_UpgradeTree.transform.FindDeepChild("Description_ScrollView").GetComponent<ScrollRect>();
		upgradePriceTextBox = gui_UpgradeTree.transform.FindDeepChild("txt_UpgradePrice").GetComponent<Text>();
		curLevelTextBox = gui_UpgradeTree.transform.FindDeepChild("txt_CurLevel").GetComponent<Text>();
		uTreeToggleGroup = gui_UpgradeTree.transform.FindDeepChild("Content").GetComponent<ToggleGroup>();
		uTreeToggleGroup.SetAllTogglesOff();
		PrimeWeaponToggle = gui_UpgradeTree.transform.FindDeepChild("tgl_PrimeWeapons").GetComponent<Toggle>();

		UpdateTreeNodes();
		upgradePriceTextBox.text = string.Empty;
		moneyTextBox.text = "$" + player.money.ToString();
		curLevelTextBox.text = player.stage.ToString();

		// The endless-mode label is switched on both the buttons panel and the tree panel so the
		// two always match.
		if ( player.endlessMode )
		{
			gui_buttons.transform.FindDeepChild("txt_endlessMode").gameObject.SetActive(true);
			gui_UpgradeTree.transform.FindDeepChild("txt_endlessMode").gameObject.SetActive(true);
		}
		else
		{
			gui_buttons.transform.FindDeepChild("txt_endlessMode").gameObject.SetActive(false);
			gui_UpgradeTree.transform.FindDeepChild("txt_endlessMode").gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Changes go to sharedMaterial, so every renderer using the path material sees the same
	/// cutout.
	/// </summary>
	void SetUpMap()
	{
		// Endless mode shows the whole path (cutout 1) and all intermediate points as fully
		// transparent sprites, plus the first and last points.
		if ( player.endlessMode )
		{
			map_Path.GetComponent<Renderer>().sharedMaterial.SetFloat("_CutOut", 1.0f);
			for ( int i = 1 ; i < map_Points.Length - 2 ; i++ )
			{
				map_Points[i].SetActive(true);
				map_Points[i].GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
			}
			map_Points[0].SetActive(true);
			map_Points[map_Points.Length - 1].SetActive(true);
		}
		else
		{
			foreach ( GameObject g in map_Points )
				g.SetActive(false);
			map_Points[0].SetActive(true);
			map_Points[map_Points.Length - 1].SetActive(true);
			// The last point is clickable and shows its icon only past stage 190.
			if ( player.stage > 190 )
			{
				map_Points[map_Points.Length - 1].GetComponent<Collider2D>().enabled = true;
				map_Points[map_Points.Length - 1].transform.Find("map_path_icon_small").gameObject.SetActive(true);
			}
			else
			{
				map_Points[map_Points.Length - 1].GetComponent<Collider2D>().enabled = false;
				map_Points[map_Points.Length - 1].transform.Find("map_path_icon_small").gameObject.SetActive(false);
			}
			// The path is cut to the current ten-stage section. At stage 35 the index is 3, so
			// points 1 and 2 show as transparent and point 3 is active.
			map_Path.GetComponent<Renderer>().sharedMaterial.SetFloat("_CutOut", mapPathPercentage[(player.stage - 1) / 10]);
			for ( int i = 1 ; i < (player.stage - 1) / 10 ; i++ )
			{
				map_Points[i].SetActive(true);
				map_Points[i].GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
			}
			map_Points[(player.stage - 1) / 10].gameObject.SetActive(true);
		}

		// Hides the intro text and ship, and sets the trajectory cutout below zero so nothing of
		// it is drawn until ShowComics raises it.
		startTextMesh.gameObject.SetActive(false);
		tapToSkip.gameObject.SetActive(false);
		shipTraectory.GetComponent<Renderer>().sharedMaterial.SetFloat("_CutOut", -0.1f);
		shipPoint.gameObject.SetActive(false);
	}

	/// <summary>
	/// The intro zooms the camera in, fades the text in over about 100 steps of 0.01 s (a key press
	/// jumps to full), and waits up to 8 seconds or until a key is pressed. It then fades in the
	/// ship, SmoothDamps the camera back while drawing the trajectory, and finally fades the
	/// trajectory and ship out.
	/// </summary>
	IEnumerator ShowComics()
	{
		showingComics = true;
		Camera cam = Camera.main;
		startTextMesh.gameObject.SetActive(true);
		tapToSkip.gameObject.SetActive(true);
		// The targets are taken before the zoom, so the camera returns to the framing Start worked
		// out.
		float targetCamSize = cam.orthographicSize, 
			camSizeChangeSpeed = 0;
		Vector3 targetCamPos = cam.transform.position,
			camMoveSpeed = Vector3.zero;
		
		cam.orthographicSize = 5;
		cam.transform.position = new Vector3(0, 5, -10);


		float smooth = 1.0f;

		Color c = startTextMesh.color;
		c.a = 0;

		while ( c.a < 1 )
		{
			c.a += 0.01f / smooth;
			startTextMesh.color = c;
			tapToSkip.color = c;
			if ( Input.anyKeyDown )
			{
				c.a = 1;
				startTextMesh.color = c;
				tapToSkip.color = c;
				break;
			}
			yield return new WaitForSeconds(0.01f);
		}
		float t = Time.time;
		while ( Time.time - t < 8 )
		{
			if ( Input.anyKeyDown )
				break;
			yield return null;
		}
		tapToSkip.gameObject.SetActive(false);
		c = shipPoint.color;
		c.a = 0;
		shipPoint.gameObject.SetActive(true);
		while ( c.a < 1 )
		{
			c.a += 1.0f / smooth * 0.04f;
			shipPoint.color = c;
			yield return new WaitForSeconds(0.01f);
		}
		c = startTextMesh.color;
		float traectoryPerc = 0;
		// Ends only when the camera is within 0.1 of its targets and the trajectory is fully
		// drawn. The trajectory grows by 0.45 per second, so that takes about 2.2 seconds.
		while (cam.transform.position.y > targetCamPos.y + 0.1f || cam.orthographicSize < targetCamSize - 0.1f || traectoryPerc < 1)
		{
			c.a -= 0.03f;
			startTextMesh.color = c;
			tapToSkip.color = c;

			cam.orthographicSize = Mathf.SmoothDamp(cam.orthographicSize, targetCamSize, ref camSizeChangeSpeed, smooth, Mathf.Infinity, Time.deltaTime);
			cam.transform.position = Vector3.SmoothDamp(cam.transform.position, targetCamPos, ref camMoveSpeed, smooth, Mathf.Infinity, Time.deltaTime);
			
			traectoryPerc += 1.0f / smooth * Time.deltaTime * 0.45f;
			shipTraectory.GetComponent<Renderer>().material.SetFloat("_CutOut", traectoryPerc);
			yield return null;
		}
		showingComics = false;
		// FirstLaunch makes the first level's description open on its own only once, and only at
		// company stage 1; in every other case the buttons panel is shown.
		if (player.companyStage == 1 && !PlayerPrefs.HasKey ("FirstLaunch")) {
			OnMapPointClick (map_Points [0]);
			PlayerPrefs.SetString ("FirstLaunch", "true");
		}
		else 
			gui_buttons.Show ();
		c = shipTraectory.GetComponent<Renderer>().material.color;
		while ( c.a > 0 )
		{
			c.a -= 0.05f / smooth;
			shipTraectory.GetComponent<Renderer>().material.color = c;
			shipPoint.color = c;
			yield return new WaitForSeconds(0.01f);
		}
	}

	/// <summary>
	/// Does nothing from company stage 200 on. Otherwise it draws the path from the previous
	/// section's value to the current one, with speed equal to the gap, so this takes about one
	/// second. It also fades the point and its icon back to their starting alpha at 1 per second;
	/// stage 25 animates from index 1 to index 2.
	/// </summary>
	IEnumerator ShowMap()
	{
		if ( player.companyStage >= 200 )
			yield break;
		showingMap = true;
		map_Path.GetComponent<Renderer>().sharedMaterial.SetFloat("_CutOut", mapPathPercentage[(player.stage - 1) / 10 - 1]);
		SpriteRenderer sp = map_Points[(player.stage - 1) / 10].transform.Find("Map_point").GetComponent<SpriteRenderer>(), 
			sp2 = map_Points[(player.stage - 1) / 10].transform.Find("map_path_icon_small").GetComponent<SpriteRenderer>();
		Color c = sp.color, c2 = sp2.color;
		float initA = c.a;
		// At stage 190 and above the point sprite keeps its alpha; only the icon fades in.
		if ( player.stage < 190 )
		{
			c.a = 0;
			sp.color = c;
		}
		float initA2 = c2.a;
		c2.a = 0;
		sp2.color = c2;
		yield return new WaitForSeconds(1.0f);
		bool check = true;
		float p = mapPathPercentage[(player.stage - 1) / 10 - 1], 
			speed = Mathf.Abs(mapPathPercentage[(player.stage - 1) / 10 - 1] - mapPathPercentage[(player.stage - 1) / 10]);
		// Each pass sets check again if any of the three animations still has work to do, so the
		// loop stops only when all three are done.
		while ( check )
		{
			check = false;
			if ( p < mapPathPercentage[(player.stage - 1) / 10] )
			{
				p += Time.deltaTime * speed;
				map_Path.GetComponent<Renderer>().sharedMaterial.SetFloat("_CutOut", Mathf.Min(mapPathPercentage[(player.stage - 1) / 10], p));
				check = true;
			}
			if ( c.a < initA )
			{
				c.a += Time.deltaTime;
				sp.color = c;
				check = true;
			}
			if ( c2.a < initA2 )
			{
				c2.a += Time.deltaTime;
				sp2.color = c2;
				check = true;
			}
			yield return null;
		}
		if ((player.companyStage == 21) || (player.companyStage == 31) || (player.companyStage == 41))
			showProposal = true;
		showingMap = false;
		// showingMap is cleared first because OnMapPointClick returns early while it is true.
		OnMapPointClick(map_Points[(player.stage - 1) / 10]);
	}

	/// <summary>
	/// Uses the store's localized price strings when the purchase manager is initialized; otherwise
	/// each button shows a colored localized "offline" label.
	/// </summary>
	public void OnOnLineShopPressed()
	{
		if ( MyIAPManager.instance.initialized )
		{
			gui_OnLineShop.transform.FindDeepChild("btn_5000").Find("txt_Price").GetComponent<Text>().text = 
				MyIAPManager.instance.controller.products.WithID("5000_credits_pack").metadata.localizedPriceString;
			gui_OnLineShop.transform.FindDeepChild("btn_10000").Find("txt_Price").GetComponent<Text>().text = 
				MyIAPManager.instance.controller.products.WithID("10000_credits_pack").metadata.localizedPriceString;
			gui_OnLineShop.transform.FindDeepChild("btn_15000").Find("txt_Price").GetComponent<Text>().text = 
				MyIAPManager.instance.controller.products.WithID("15000_credits_pack").metadata.localizedPriceString;
			gui_OnLineShop.transform.FindDeepChild("btn_20000").Find("txt_Price").GetComponent<Text>().text = 
				MyIAPManager.instance.controller.products.WithID("20000_credits_pack").metadata.localizedPriceString;
			gui_OnLineShop.transform.FindDeepChild("btn_noads").Find("txt_Price").GetComponent<Text>().text = 
				MyIAPManager.instance.controller.products.WithID("no_ads").metadata.localizedPriceString;
		}
		else
		{
			gui_OnLineShop.transform.FindDeepChild("btn_5000").Find("txt_Price").GetComponent<Text>().text = 
				"<color=#FFDE37FF>" + language.GetUIData("offline", "offline") + "</color>";
			gui_OnLineShop.transform.FindDeepChild("btn_10000").Find("txt_Price").GetComponent<Text>().text = 
				"<color=#FFDE37FF>" + language.GetUIData("offline", "offline") + "</color>";
			gui_OnLineShop.transform.FindDeepChild("btn_15000").Find("txt_Price").GetComponent<Text>().text = 
				"<color=#FFDE37FF>" + language.GetUIData("offline", "offline") + "</color>";
			gui_OnLineShop.transform.FindDeepChild("btn_20000").Find("txt_Price").GetComponent<Text>().text = 
				"<color=#FFDE37FF>" + language.GetUIData("offline", "offline") + "</color>";
			gui_OnLineShop.transform.FindDeepChild("btn_noads").Find("txt_Price").GetComponent<Text>().text = 
				"<color=#FFDE37FF>" + language.GetUIData("offline", "offline") + "</color>";
		}
	}

	/// <summary>
	/// Calls SetLanguage only when the selection really differs from the current language.
	/// </summary>
	public void OnLanguageChanged(gui_ComboBox combobox)
	{
		if ( combobox.selectedItem != language.currentLanguage )
			language.SetLanguage(combobox.selectedItem);
	}

	public void OnQualityChanged(gui_ComboBox cBox)
	{
		player.SetQuality( cBox.selectedIndex );
		QualitySettings.masterTextureLimit = player.quality;
	}

	/// <summary>
	/// A toggle that is on means muted, both for the music source and for the saved player setting.
	/// </summary>
	public void OnMusicChanged(Toggle toggle)
	{
		GetComponent<AudioSource>().mute = toggle.isOn;
		player.MuteMusic(toggle.isOn);
	}

	public void OnSoundChanged(Toggle toggle)
	{
		player.MuteSound(toggle.isOn);
		AudioListener.volume = toggle.isOn ? 0 : 1;
	}

	/// <summary>
	/// The first press plays the intro and marks the game as started; later presses go straight to
	/// the buttons. The start plane is destroyed either way.
	/// </summary>
	public void OnStartGamePressed()
	{
		gui_mainMenu.Hide();
		if ( !gameStarted )
		{
			StartCoroutine(ShowComics());
			gameStarted = true;
		}
		else
			gui_buttons.Show();
		Destroy(gui_StartPlane);
	}

	public void OnRateGamePressed()
	{
		// Opens the game's store listing through a market URI.
		Application.OpenURL("market://details?id=" + "com.welviro.ABD_full");
	}

	public void OnExitPressed()
	{
		Application.Quit();
	}

	public void OnMapPointClick(GameObject mapPoint)
	{
		if ( showingMap || showingComics )
			return;
		// The level number is the rest of the object's name after its first eleven characters;
		// int.Parse throws if that rest isn't a number. It forms the keys "level<n>" and
		// "level<n>Description".
		int lvl = int.Parse(mapPoint.name.Substring(11));
		gui_LevelDescription.transform.FindDeepChild("lbl_Caption").GetComponent<Text>().text = language.GetUIData("level" + lvl, "name of the level");
		gui_LevelDescription.transform.FindDeepChild("txt_LevelDescription").GetComponent<Text>().text =
			language.GetUIData("level" + lvl + "Description", "Level description");

		// The panel animates out from the point's small icon.
		gui_LevelDescription.GetComponent<GUI_Animator>().SetFromPoint(mapPoint.transform.Find("map_path_icon_small").transform.position);
		gui_LevelDescription.GetComponent<GUI_Animator>().Show();
	}

	/// <summary>
	/// Links each tree element to its player property by ID in both directions.
	/// ToggleUpgradeTreeNode uses the back link uiElement to show names in the lock list.
	/// </summary>
	void UpdateTreeNodes()
	{
		PlayerPropertyUI[] propUIs = GetComponentsInChildren<PlayerPropertyUI>();
		PlayerProperty p;
		foreach ( PlayerPropertyUI pUI in propUIs )
		{
			p = player.GetPropByName(pUI.propertyID);
			pUI.property = p;
			if ( p != null )
			{
				p.uiElement = pUI;
				// A locked node is dimmed to 0.65 and shows the locker instead of a level.
				if ( player.isPropLocked(p) )
				{
					pUI.GetComponent<CanvasGroup>().alpha = 0.65f;
					pUI.levelTextBox.gameObject.SetActive(false);
					pUI.lockerImage.gameObject.SetActive(true);
				}
				else
				{
					pUI.GetComponent<CanvasGroup>().alpha = 1.0f;
					pUI.levelTextBox.gameObject.SetActive(true);
					pUI.lockerImage.gameObject.SetActive(false);
					// A maxLevel of 0 means no cap. The level shows yellow at 0 and green above
					// it, and a capped node at its cap shows the max label instead.
					if ( p.level != p.maxLevel || p.maxLevel == 0 )
					{
						if ( p.level != 0 )
							pUI.levelTextBox.color = Color.green;
						else
							pUI.levelTextBox.color = Color.yellow;
						pUI.levelTextBox.text = p.level.ToString();
					}
					else
					{
						pUI.levelTextBox.gameObject.SetActive(false);
						pUI.levelMaxTextBox.gameObject.SetActive(true);
					}
				}
			}
		}
	}

	/// <summary>
	/// Clears the selection as well as the toggles, so OnUpgradePressed can't act on a node from
	/// the page the player scrolled away from.
	/// </summary>
	public void ToggleWeaponType(int weaponType)
	{
		uTreeScrollArea.MoveToItem(weaponType);
		uTreeToggleGroup.SetAllTogglesOff();
		selectedTreeNode = null;
		upgradeDescrTextBox.text = language.GetUIData("description", string.Empty);
		upgradePriceTextBox.text = string.Empty;
	}

	public void ToggleUpgradeTreeNode(Toggle toggle)
	{
		// Toggle groups also send events when a toggle turns off; only the one turning on rebuilds
		// the text.
		if ( !toggle.isOn )
			return;
		if ( toggle.GetComponent<PlayerPropertyUI>() != null )
		{
			selectedTreeNode = toggle.GetComponent<PlayerPropertyUI>();
			PlayerProperty p = toggle.GetComponent<PlayerPropertyUI>().property;
			if ( p != null )
			{
				upgradePriceTextBox.text = string.Empty;
				string txt = language.GetUIData(p.name + "Description", p.description) + "\n";
				if ( !player.isPropLocked(p) )
				{
					txt += "<color=#99D9FFFF>";
					// GetValues(false) and GetValues(true) give the current and next values; only
					// the first value and its unit are listed.
					float[] curValues = p.GetValues(false);
					float[] summaryValues = p.GetValues(true);
					string cur = language.GetUIData("current", "current:");
					string nxt = language.GetUIData("next", "next:");
					upgradePriceTextBox.text = "$" + p.CurPrice;
					for ( int i = 0 ; i < 1 ; i++ )
					{
						cur += " " + curValues[i] + p.Math[i].measure + "; ";
						nxt += " " + summaryValues[i] + p.Math[i].measure + "; ";
					}

					// At the cap, the next-value text is replaced with a max-level note and the
					// price is cleared.
					if ( p.level == p.maxLevel && p.maxLevel != 0)
					{
						nxt = "<color=#00ff00>" + language.GetUIData("maxlevelachieved", "max level achieved") + "</color>";
						upgradePriceTextBox.text = string.Empty;
					}

					txt += cur + "\n" + nxt;
					txt += "</color>";
				}
				else
				{
					string plist = string.Empty;
					// Each required property is listed by its displayed name and the level it
					// needs, taken from getLockPropsMap.
					foreach ( KeyValuePair<string, string> kvp in player.getLockPropsMap(p) )
						plist +=  player.GetPropByName(kvp.Key).uiElement.nameTextBox.text + "=" + kvp.Value + "; ";
					txt += "<color=#ff0000ff>" + language.GetUIData("need", "need:") + " " + plist + "</color>";
				}
				// Scrolls the description back to the top so a long earlier text doesn't leave the
				// view partway down.
				upgradeDescrScroll.verticalNormalizedPosition = 1.0f;
				upgradeDescrTextBox.text = txt;
			}
		}
	}

	/// <summary>
	/// Stops if nothing is selected, the node is locked, money is short or the cap is reached. With
	/// 500 money and a price of 300, the player is left with 200 and the level goes up by one.
	/// </summary>
	public void OnUpgradePressed(Button button)
	{
		if ( selectedTreeNode == null )
			return;
		if ( player.isPropLocked(selectedTreeNode.property) )
			return;
		if ( selectedTreeNode.property.CurPrice > player.money )
			return;
		if ( selectedTreeNode.property.maxLevel > 0 && selectedTreeNode.property.level >= selectedTreeNode.property.maxLevel )
			return;
		player.SetMoney(player.money - selectedTreeNode.property.CurPrice);
		player.SetPropLevel(selectedTreeNode.property, selectedTreeNode.property.level + 1);
		moneyTextBox.text = "$" + player.money.ToString();
		UpdateTreeNodes();
		// Runs the selection handler again so the price and values show the new level.
		ToggleUpgradeTreeNode(selectedTreeNode.GetComponent<Toggle>());
		button.GetComponent<AudioSource>().Play();
	}

	/// <summary>
	/// Silences all audio before the loading screen appears; the screen is parented to the canvas
	/// with worldPositionStays false so it keeps its layout.
	/// </summary>
	public void OnToBattlePressed()
	{
		AudioListener.volume = 0;
		GetComponent<AudioSource>().mute = true;
		GameObject g = Instantiate(gui_LoadingScreenPrefab);
		g.transform.SetParent(canvas.transform, false);
		UnityEngine.SceneManagement.SceneManager.LoadScene("GameOnLevel");
	}

	/// <summary>
	/// Resets the tree to its first page with the prime-weapon toggle on and no node selected, so
	/// reopening it starts clean.
	/// </summary>
	public void OnBackPressed()
	{
		uTreeScrollArea.MoveToItemInstantly(0);
		uTreeToggleGroup.SetAllTogglesOff();
		PrimeWeaponToggle.isOn = true;
		selectedTreeNode = null;
		upgradeDescrTextBox.text = language.GetUIData("description", string.Empty);
		upgradePriceTextBox.text = string.Empty;
		gui_UpgradeTree.Hide();
		gui_buttons.Show();
	}

	/// <summary>
	/// Passes the product ID to the purchase manager, which handles the purchase and its result.
	/// </summary>
	public void PurchaseMyIAP(string productID)
	{
		MyIAPManager.instance.PurchaseProduct( productID );
	}
}
