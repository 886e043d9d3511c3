// The scenes "Enter", "MapUpgradeTree" and "Final", built in code with the objects the scripts
// look up, reference or the user touches, wired as the scenes wire them.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Build;

/// <summary>
/// Builds the three scenes other than the battle. Each wires its script's fields and button
/// listeners directly.
/// </summary>
public static class Scenes
{
	public static void Enter()
	{
		Camera(5);
		GameObject canvas = Obj("Canvas", null, typeof(RectTransform), typeof(Canvas));
		EnterScene enter = canvas.AddComponent<EnterScene>();
		enter.loadingScreen = Prefabs.LoadingScreen.transform;
		// The only control is the start button, which calls the script's LoadScene.
		Btn(canvas.transform, "btn_Enter", "Tap to start", "taptostart", enter.LoadScene);
	}

	// Weapon group (tab) of each property of the upgrade tree.
	static readonly string[][] tabs =
	{
		new[] { "Damage", "FireRate", "Push", "Fatal", "Double" },
		new[] { "Explosion", "ExplCount", "Freeze", "FreezeCount", "Gas", "GasCount", "SWReload" },
		new[] { "Life", "SelfRepair", "LaserT", "LaserTPower", "LaserTReload" },
	};

	/// <summary>
	/// Builds the map and its menus. BuildUpgradeTree needs mm and the canvas, so it runs after
	/// MainMenu is set up.
	/// </summary>
	public static void Map()
	{
		Camera(5);
		GameObject canvas = Obj("Canvas", null, typeof(RectTransform), typeof(Canvas), typeof(AudioSource));
		MainMenu mm = canvas.AddComponent<MainMenu>();
		mm.canvas = canvas.GetComponent<Canvas>();
		mm.gui_LoadingScreenPrefab = Prefabs.LoadingScreen;
		Transform c = canvas.transform;

		// The map: a path revealed by its material's _CutOut, one point for each location.
		mm.map_Path = Obj("map_Path", null, typeof(MeshRenderer)).transform;
		// Twenty fractions from 0.05 to 1, one per point. For example, i = 1 gives 0.05 and i = 20
		// gives 1.
		mm.mapPathPercentage = Enumerable.Range(1, 20).Select(i => i / 20f).ToArray();
		mm.map_Points = new GameObject[20];
		for (int i = 0; i < 20; i++)
		{
			SpriteRenderer point = SpriteObj("Checkpoint_" + (i + 1), null, "map_point");
			// x steps 0.95 per point and y cycles through four rows. For example, i = 0 is at (-9,
			// -9) and i = 5 is at (-4.25, -7).
			GameObject g = point.gameObject.At(-9 + i * 0.95f, -9 + (i % 4) * 2);
			g.AddComponent<BoxCollider2D>();
			SpriteObj("Map_point", g.transform);
			SpriteObj("map_path_icon_small", g.transform);
			// g is declared inside the loop body, so each click handler passes its own checkpoint.
			Pointer(g, UnityEngine.EventSystems.EventTriggerType.PointerClick, () => mm.OnMapPointClick(g));
			mm.map_Points[i] = g;
		}
		mm.shipTraectory = Obj("shipTraectory", null, typeof(MeshRenderer)).transform;
		mm.shipPoint = SpriteObj("shipPoint", null);
		mm.startTextMesh = Mesh(null, "startTextMesh", "The bugs are coming.", "intro");
		mm.tapToSkip = Mesh(null, "tapToSkip", "Tap to skip", "taptoskip");

		// The panels, children of the canvas as MainMenu expects.
		mm.gui_StartPlane = Ui("gui_StartPlane", c, typeof(Image));
		// The start plane is a plain object, not a Panel, so it is deactivated by hand.
		mm.gui_StartPlane.SetActive(false);

		mm.gui_mainMenu = Panel(c, "gui_mainMenu");
		Transform p = mm.gui_mainMenu.transform;
		Btn(p, "btn_Start", "Start", "start", mm.OnStartGamePressed);
		Btn(p, "btn_Rate", "Rate", "rate", mm.OnRateGamePressed);
		Btn(p, "btn_Exit", "Exit", "exit", mm.OnExitPressed);

		mm.gui_buttons = Panel(c, "gui_buttons");
		p = mm.gui_buttons.transform;
		Label(p, "txt_endlessMode", "Endless mode", "endlessmode");
		// These buttons switch panels by hiding one GUI_Animator and showing another.
		Btn(p, "btn_Upgrades", "Upgrades", "upgrades", () => { mm.gui_buttons.Hide(); mm.gui_UpgradeTree.Show(); });
		Btn(p, "btn_Settings", "Settings", "settings", () => mm.gui_Settings.Show());
		Btn(p, "btn_Shop", "Shop", "shop", () => { mm.gui_OnLineShop.GetComponent<GUI_Animator>().Show(); mm.OnOnLineShopPressed(); });
		Btn(p, "btn_MainMenu", "Main menu", "mainmenu", () => { mm.gui_buttons.Hide(); mm.gui_mainMenu.Show(); });

		mm.gui_LevelDescription = Panel(c, "gui_LevelDescription", GUI_Animator.AnimationType.FromPoint);
		p = Ui("Content", mm.gui_LevelDescription.transform).transform;
		Label(p, "lbl_Caption", "");
		Label(p, "txt_LevelDescription", "");
		Btn(p, "btn_LevelPlay", "Play", "play", () => { mm.gui_LevelDescription.Hide(); mm.gui_UpgradeTree.Show(); mm.ShowShareProposal(); });
		Btn(p, "btn_LevelClose", "Close", "close", () => { mm.gui_LevelDescription.Hide(); mm.gui_buttons.Show(); mm.ShowShareProposal(); });

		BuildUpgradeTree(mm, c);

		mm.gui_Settings = Panel(c, "gui_Settings");
		p = mm.gui_Settings.transform;
		Tgl(p, "tgl_Music", "Music off", "musicoff", null, mm.OnMusicChanged);
		Tgl(p, "tgl_Sound", "Sound off", "soundoff", null, mm.OnSoundChanged);
		ComboBox(p, "cb_Language", "Language", "language").onValueChanged.AddListener(mm.OnLanguageChanged);
		ComboBox(p, "cb_Quality", "Quality", "quality").onValueChanged.AddListener(mm.OnQualityChanged);
		Btn(p, "btn_SettingsClose", "Close", "close", () => mm.gui_Settings.Hide());

		GUI_Animator shop = Panel(c, "gui_OnLineShop");
		mm.gui_OnLineShop = shop.gameObject;
		// Each pack becomes a product ID; "5000" becomes "5000_credits_pack". The foreach variable
		// is fresh on each pass, so each lambda keeps its own pack.
		foreach (string pack in new[] { "5000", "10000", "15000", "20000" })
			Label(Btn(shop.transform, "btn_" + pack, "$" + pack, null, () => mm.PurchaseMyIAP(pack + "_credits_pack")).transform, "txt_Price", "");
		Label(Btn(shop.transform, "btn_noads", "No ads", "noads", () => mm.PurchaseMyIAP("no_ads")).transform, "txt_Price", "");
		Btn(shop.transform, "btn_facebook", "Share: +$1000", "sharebonus", mm.OnShareFacebook);
		Btn(shop.transform, "btn_ShopClose", "Close", "close", () => shop.Hide());

		mm.gui_SharePurposal = Panel(c, "gui_SharePurposal");
		p = mm.gui_SharePurposal.transform;
		Label(p, "txt_ShareOffer", "Share the game and get $1000", "shareoffer");
		Btn(p, "btn_ShareNow", "Share", "share", () => { mm.gui_SharePurposal.Hide(); mm.OnShareFacebook(); });
		Btn(p, "btn_ShareLater", "Later", "later", () => mm.gui_SharePurposal.Hide());
		Btn(p, "btn_ShareNever", "Never", "never", () => { mm.NeverShowProposalAgain(); mm.gui_SharePurposal.Hide(); });

		GUI_Animator message = Panel(c, "wnd_IAPMessageWindow");
		Label(message.transform, "txt_IAPMessage", "The store can't be reached. Try again later.", "iapmessage");
		Btn(message.transform, "btn_IAPOk", "OK", "ok", () => message.Hide());

		GUI_Animator debug = Panel(c, "gui_Debug");
		DebugSet set = debug.gameObject.AddComponent<DebugSet>();
		set.compLevel = Ui("inp_CompanyStage", debug.transform, typeof(InputField)).GetComponent<InputField>();
		set.endlessLevel = Ui("inp_EndlessStage", debug.transform, typeof(InputField)).GetComponent<InputField>();
		set.playerMoney = Ui("inp_Money", debug.transform, typeof(InputField)).GetComponent<InputField>();
		Btn(debug.transform, "btn_DebugApply", "Apply", "apply", set.SetDebugData);
		Btn(debug.transform, "btn_DebugReset", "Reset upgrades", "reset", set.ResetUpgrades);
		Btn(debug.transform, "btn_DebugClose", "Close", "close", () => debug.Hide());
		// The debug panel can only be opened from this button on gui_buttons.
		Btn(mm.gui_buttons.transform, "btn_Debug", "Debug", "debug", () => debug.Show());
	}

	/// <summary>
	/// A caption child named "lbl_" plus the name, and a txt_Selected label that becomes the box's
	/// caption field. Host.Show prints the box's children as box/child.
	/// </summary>
	static gui_ComboBox ComboBox(Transform parent, string name, string caption, string key)
	{
		GameObject g = Ui(name, parent);
		Label(g.transform, "lbl_" + name, caption, key);
		gui_ComboBox box = g.AddComponent<gui_ComboBox>();
		box.caption = Label(g.transform, "txt_Selected", "");
		return box;
	}

	static void BuildUpgradeTree(MainMenu mm, Transform canvas)
	{
		mm.gui_UpgradeTree = Panel(canvas, "gui_UpgradeTree");
		Transform p = mm.gui_UpgradeTree.transform;
		Label(p, "lbl_Money", "Money", "money");
		Label(p, "txt_PlayerMoney", "");
		Label(p, "lbl_CurLevel", "Day", "daylabel");
		Label(p, "txt_CurLevel", "");
		Label(p, "txt_endlessMode", "Endless mode", "endlessmode");

		ToggleGroup tabGroup = Ui("Tabs", p, typeof(ToggleGroup)).GetComponent<ToggleGroup>();
		string[] tabNames = { "tgl_PrimeWeapons", "tgl_SpecialWeapons", "tgl_Defence" };
		for (int i = 0; i < 3; i++)
		{
			int tab = i;
			// Substring(4) strips "tgl_", so the first tab is captioned "PrimeWeapons" with the
			// key "primeweapons". Only the first tab starts on, and `tab` keeps each lambda's own
			// index.
			Tgl(tabGroup.transform, tabNames[i], tabNames[i].Substring(4), tabNames[i].Substring(4).ToLower(), tabGroup, _ => mm.ToggleWeaponType(tab), i == 0);
		}

		GameObject scroll = Ui("uTree_Scroll View", p, typeof(ScrollRect));
		GUI_ScrollRectSnapping snapping = scroll.AddComponent<GUI_ScrollRectSnapping>();
		snapping.snappingDirection = GUI_ScrollRectSnapping.SnappingDirection.horizontal;
		snapping.itemsCount = 3;
		ToggleGroup nodes = Ui("Content", scroll.transform, typeof(ToggleGroup)).GetComponent<ToggleGroup>();
		// allowSwitchOff lets every node be deselected at once.
		nodes.allowSwitchOff = true;
		List<PlayerProperty> properties = Resources.Load<Player>("Player").properties;
		for (int i = 0; i < 3; i++)
		{
			Transform group = Ui("grp_" + tabNames[i].Substring(4), nodes.transform).transform;
			// Properties get nodes in the order of the Player resource's list, and only those
			// whose names appear in tabs[i]. The Where lambda reads i, but it is enumerated right
			// away within the same pass, so it sees the current value.
			foreach (PlayerProperty property in properties.Where(x => tabs[i].Contains(x.name)))
			{
				Toggle node = Tgl(group, "tn_" + property.name, null, null, nodes, mm.ToggleUpgradeTreeNode);
				node.gameObject.AddComponent<CanvasGroup>();
				PlayerPropertyUI ui = node.gameObject.AddComponent<PlayerPropertyUI>();
				ui.propertyID = property.name;
				ui.nameTextBox = Label(node.transform, "lbl_tn_" + property.name, property.displayName, property.name);
				ui.levelTextBox = Label(node.transform, "txt_" + property.name + "Level", "");
				ui.lockerImage = Ui("img_Locker", node.transform, typeof(Image)).GetComponent<Image>();
				ui.levelMaxTextBox = Label(node.transform, "txt_" + property.name + "Max", "MAX", "max");
				// The MAX label starts hidden.
				ui.levelMaxTextBox.gameObject.SetActive(false);
			}
		}

		GameObject description = Ui("Description_ScrollView", p, typeof(ScrollRect), typeof(ScrollRectStart));
		Label(description.transform, "txt_UpgradeDescription", "");
		Label(p, "txt_UpgradePrice", "");
		// The listener is added after creation, so the lambda can pass the button itself to
		// OnUpgradePressed.
		Button upgrade = Btn(p, "btn_Upgrade", "Upgrade", "upgrade", null);
		upgrade.gameObject.AddComponent<AudioSource>();
		upgrade.onClick.AddListener(() => mm.OnUpgradePressed(upgrade));
		Btn(p, "btn_Back", "Back", "back", mm.OnBackPressed);
		Btn(p, "btn_ToBattle", "To battle", "tobattle", mm.OnToBattlePressed);
	}

	public static void Final()
	{
		Camera(5).gameObject.AddComponent<FPSCounter>();
		GameObject canvas = Obj("Canvas", null, typeof(RectTransform), typeof(Canvas));
		GameObject fin = Ui("CompanyFinal", canvas.transform, typeof(Animator), typeof(AudioSource));
		Animator animator = fin.GetComponent<Animator>();
		animator.controller = new AnimatorController();
		// One long state of length 30 that sends ShowFinWindow at its end.
		animator.controller.states.Add(State("FinalTextAnimation", 30, false, null, (1f, "ShowFinWindow")));
		Label(fin.transform, "txt_FinalText", "The last bug is gone. The planet is safe.", "finaltext");
		CompanyFinal final = fin.AddComponent<CompanyFinal>();
		final.gui_LoadingScreen = Prefabs.LoadingScreen;
		// Unlike the other panels, this one starts active.
		final.gui_FinWindow = Panel(canvas.transform, "gui_FinWindow", GUI_Animator.AnimationType.SimpleAppear, true);
		Label(final.gui_FinWindow.transform, "txt_FinWindow", "Endless mode is open.", "finwindow");
		Btn(final.gui_FinWindow.transform, "btn_FinContinue", "Continue", "continue", final.OnContinuePressed);

		// A framed sprite: the frame, its centre and eight border pieces.
		GameObject frame = SpriteObj("Frame", null).gameObject;
		// The frame is scaled 4 by 3, and SpriteBorderScale is added only after all nine pieces
		// exist under it.
		frame.transform.localScale = new Vector3(4, 3, 1);
		foreach (string piece in new[] { "center", "border_t", "border_b", "border_l", "border_r", "corner_tl", "corner_tr", "corner_bl", "corner_br" })
			SpriteObj(piece, frame.transform, "frame_" + piece);
		frame.AddComponent<SpriteBorderScale>();
	}
}
