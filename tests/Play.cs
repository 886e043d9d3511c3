// Starts the game through the host for a test, as the program does, on a fresh engine, a fresh
// PlayerPrefs file and fresh stand-ins.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Play
{
	public readonly Host host = new Host();
	public readonly StringWriter printed = new StringWriter();
	static readonly string prefs = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId + ".txt");

	// keep: the saved progress of the last run stays (a second run); setup: the test's own calls
	// on the stand-ins before the game starts.
	public Play(string scene = "Enter", bool keep = false, Action setup = null)
	{
		Engine.Reset();
		MainMenu.gameStarted = MainMenu.locationChanged = MainMenu.companyFin = false;
		FB.Reset();
		StoreStandIn.prices = null;
		StoreStandIn.paysPurchases = false;
		PlayerPrefs.path = prefs;
		PlayerPrefs.Reload();
		if (!keep) PlayerPrefs.DeleteAll();
		Console.SetOut(printed);
		setup?.Invoke();
		host.Boot(scene);
	}

	// Runs the commands; returns what they print.
	public string Do(params string[] commands)
	{
		string output = string.Concat(commands.Select(host.Exec));
		Assert.Empty(Engine.errors);
		return output;
	}

	public string Show() { return host.Show(); }

	public static Player Player { get { return global::Player.curPlayerInstance; } }

	public static T Find<T>(string name) where T : Component { return Host.Control(name)?.GetComponent<T>(); }

	// From the Enter scene to the map scene's buttons panel, the intro seen.
	public Play ToButtons()
	{
		Do("click btn_Enter", "click btn_Start", "key", "wait 0.5", "key", "wait 4");
		if (Host.Control("btn_LevelClose") != null) Do("click btn_LevelClose");
		return this;
	}

	public static GameOnLevel Game { get { return UnityEngine.Object.FindObjectOfType<GameOnLevel>(); } }

	// A battle for a player set up by the test (saved, then loaded as the battle starts).
	public static Play Battle(Action<Player> set = null)
	{
		new Play();
		set?.Invoke(Play.Player);
		Play play = new Play("GameOnLevel", keep: true);
		// The player came through the main menu.
		MainMenu.gameStarted = true;
		return play;
	}

	public static string AimAt(Enemy e)
	{
		Vector3 s = Camera.main.WorldToScreenPoint(e.transform.position + new Vector3(0, 1, 0));
		return "mouse " + s.x + " " + s.y;
	}

	// Runs part of a test as on a device whose numbers have a decimal comma.
	public static void OnCommaDecimals(Action act)
	{
		CultureInfo was = CultureInfo.CurrentCulture;
		CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
		comma.NumberFormat.NumberDecimalSeparator = ",";
		comma.NumberFormat.NumberGroupSeparator = " ";
		CultureInfo.CurrentCulture = comma;
		try { act(); }
		finally { CultureInfo.CurrentCulture = was; }
	}

	// Kills every bug on the field the way a shot does, until the waves (and the boss) are over.
	public static void KillWaves(Play play, bool boss = false)
	{
		for (int i = 0; i < 400 && !Host.Control("guiWinDefeat"); i++)
		{
			foreach (Enemy e in Game.Enemies.ToList())
				if (boss || e != Game.bossEnemy) e.Hit(100000);
			play.Do("wait 0.5");
			if (!boss && Game.bossEnemy != null) return;
		}
	}
}
