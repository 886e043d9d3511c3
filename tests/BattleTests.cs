// The battle's waves, gun, towers and base; win and defeat; pause.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

/// <summary>
/// Each test starts a battle through Play's Battle, drives it with Do commands (wait, mouse, down,
/// up, click, background) and checks the text from Show, Game's static state and Play.Player.
/// </summary>
public class BattleTests
{
	[Fact]
	public void WavesComeAfterTwoSecondsAndShotsKillAndPay()
	{
		Play play = Battle();
		// The first wave is checked on both sides of two seconds: none at 1.9 s, four bugs at 2.1
		// s.
		play.Do("wait 1.9");
		Assert.Empty(Game.Enemies);
		play.Do("wait 0.2");
		Assert.Equal(4, Game.Enemies.Count);
		string shown = play.Show();
		Assert.Contains("txt_Day: DAY-1", shown);
		Assert.Contains("txt_Wave: WAVE:1/3", shown);
		Assert.Contains("txt_Money: $100", shown);
		Assert.Contains("txt_Life: 100", shown);
		// Exactly one gun that is not a laser tower, with a single barrel, since no Double upgrade
		// is set.
		Assert.Single(UnityEngine.Object.FindObjectsOfType<Gun>(), g => !(g is Gun_LaserTower));
		Assert.Single(UnityEngine.Object.FindObjectOfType<Gun>().barrel);

		play.Do("wait 4");
		// The front bug as `show` lists it: "bug Bug_101 at X Y life 11/11".
		string[] front = play.Show().Split('\n').Where(l => l.StartsWith("bug Bug_101 at ")).Select(l => l.Split(' '))
			.OrderBy(w => int.Parse(w[3])).First();
		Assert.Matches(@"^\d+/\d+$", front[6]);
		// The pointer moves to that bug and is held down on the field for three seconds, then
		// released.
		play.Do("mouse " + front[3] + " " + front[4], "down field", "wait 3", "up field");
		// From the starting $100, at least one kill must have paid, in steps of ten, and no more
		// than $100 in all.
		Assert.InRange(Play.Player.money, 110, 200);
		Assert.Equal(0, Play.Player.money % 10);
		Assert.Contains("txt_Money: $" + Play.Player.money, play.Show());
	}

	[Fact]
	public void BulletsPushAndFatalShotsDouble()
	{
		Play play = Battle();
		play.Do("wait 6");
		Enemy bug = Game.Enemies.First.Value;
		float x = bug.transform.position.x;
		// Within 0.2 s the hit bug must end 1.5 to 2 units further along x than before.
		bug.Hit(0, 2);
		play.Do("wait 0.2");
		Assert.InRange(bug.transform.position.x - x, 1.5f, 2);

		GameObject shot = ObjectPool.InstantiateObjectInPool(Game.objectsToPool.Bullet, bug.transform.position + new Vector3(0, 1, 0), Quaternion.identity);
		shot.GetComponent<Gun_Bullet>().damage = 3;
		shot.GetComponent<Gun_Bullet>().fatalShot = true;
		play.Do("wait 0.02");
		// A fatal shot with damage 3 must take 6 life, twice its damage; the bullet is then
		// inactive and a FatalShot object is active.
		Assert.Equal(bug.life - 6, bug.curLife, 3);
		Assert.False(shot.activeSelf);
		Assert.Contains(Engine.SceneObjects(), g => g.name == "FatalShot" && g.activeSelf);
	}

	[Fact]
	public void BugsHitTheBaseWhichShowsIt()
	{
		Play play = Battle();
		// After 22 s bugs have reached the base, but not yet destroyed it: life is between 1 and
		// 99.
		play.Do("wait 22");
		float life = float.Parse(Host.Control("txt_Life").GetComponent<Text>().text);
		Assert.InRange(life, 1, 99);

		// The camera position is taken right after the hit, so the inequality shows it moved
		// during the next 0.05 s; the slats fade back to zero within half a second more.
		Game.HitBase(40);
		Vector3 camera = Camera.main.transform.position;
		play.Do("wait 0.05");
		Assert.InRange(Play.Find<CanvasGroup>("BaseHitSlats").alpha, 0.5f, 1);
		Assert.NotEqual(camera, Camera.main.transform.position);
		Assert.NotEqual("base_0", GameObject.Find("basePlane").GetComponent<SpriteRenderer>().sprite.name);
		play.Do("wait 0.5");
		Assert.Equal(0, Play.Find<CanvasGroup>("BaseHitSlats").alpha);
	}

	[Fact]
	public void SelfRepairRaisesTheLifeUpToTheStart()
	{
		// Hit from 100 to 90, self-repair at level 3 reaches 96 after four seconds and stops at
		// 100, the start value, after eight.
		Play play = Battle(p => p.SetPropLevel(p.GetPropByName("SelfRepair"), 3));
		Game.HitBase(10);
		play.Do("wait 4");
		Assert.Contains("txt_Life: 96", play.Show());
		play.Do("wait 4");
		Assert.Contains("txt_Life: 100", play.Show());
	}

	[Fact]
	public void DoubleBarrelAndTowersComeWithTheirUpgrades()
	{
		Play play = Battle(p =>
		{
			p.SetPropLevel(p.GetPropByName("Double"), 1);
			p.SetPropLevel(p.GetPropByName("LaserT"), 2);
		});
		Gun gun = UnityEngine.Object.FindObjectsOfType<Gun>().Single(g => !(g is Gun_LaserTower));
		// Double at level 1 gives the Gun_2 prefab with a fire rate of 3 × 0.55 = 1.65; LaserT at
		// level 2 gives two towers, each with damage 3 and a fire rate of 1 / 1.5 ≈ 0.667.
		Assert.Equal("Gun_2(Clone)", gun.name);
		Assert.Equal(3 * 0.55f, gun.fireRate, 3);
		Gun_LaserTower[] towers = UnityEngine.Object.FindObjectsOfType<Gun_LaserTower>();
		Assert.Equal(2, towers.Length);
		Assert.Equal(3, towers[0].damage);
		Assert.Equal(1 / 1.5f, towers[0].fireRate, 3);

		// Towers lock on the nearest bug once it is on the screen, and hit it.
		play.Do("wait 3");
		// At three seconds no bug has been hurt yet; by nine each tower targets the bug nearest to
		// it and at least one bug has lost life.
		Assert.All(Game.Enemies, e => Assert.Equal(e.life, e.curLife));
		play.Do("wait 6");
		foreach (Gun_LaserTower t in towers)
		{
			Enemy nearest = Game.Enemies.OrderBy(e => (e.transform.position - t.transform.position).magnitude).First();
			Assert.Same(nearest, t.targetEnemy);
		}
		Assert.Contains(Game.Enemies, e => e.curLife < e.life);
	}

	[Fact]
	public void AllWavesKilledCompletesTheLevelAndSavesTheNextStage()
	{
		Play play = Battle();
		// After all waves are killed: 100% life pays 60$ and 15 kills pay 150$, 210$ in all, so
		// money goes from 100 to 310, and the game is frozen with timeScale 0.
		KillWaves(play);
		string shown = play.Show();
		Assert.Contains("lbl_Caption: Level completed", shown);
		Assert.Contains("txt_WinDay: DAY - 1", shown);
		Assert.Contains("txt_WinLifeValue: 100%", shown);
		Assert.Contains("txt_WinLifeMoney: 60$", shown);
		Assert.Contains("txt_WinKillsValue: 15", shown);
		Assert.Contains("txt_WinKillsMoney: 150$", shown);
		Assert.Contains("txt_WinTotalMoney: 210$", shown);
		Assert.DoesNotContain("txt_EndlessMode", shown);
		Assert.Equal(0, Time.timeScale);
		Assert.Equal(310, Play.Player.money);
		Assert.False(MainMenu.locationChanged);

		// Continue opens the map at level 2, and a second run over the same prefs still reads
		// stage 2, so the stage was saved.
		play.Do("click btn_Continue");
		Assert.Equal("MapUpgradeTree", Engine.activeScene);
		Assert.Contains("txt_CurLevel: 2", play.Show());
		new Play(keep: true);
		Assert.Equal(2, Play.Player.stage);

		// Half the life left earns half the life bonus, on a device with a decimal comma too.
		OnCommaDecimals(() =>
		{
			// Where 100% life paid 60$, a base at half life pays 55$.
			play = Battle();
			Game.HitBase(50);
			KillWaves(play);
			Assert.Contains("txt_WinLifeMoney: 55$", play.Show());
		});
	}

	[Fact]
	public void ATenthStageFlagsTheLocationChangeAndTheLastLeadsToTheFinalScene()
	{
		// Winning at company stage 10 flags the location change; winning at 200 sets companyFin
		// instead, raises the stage to 201 and leads Continue to the Final scene.
		Play play = Battle(p => p.SetCompanyStage(10));
		KillWaves(play, true);
		Assert.True(MainMenu.locationChanged);
		Assert.False(MainMenu.companyFin);

		play = Battle(p => p.SetCompanyStage(200));
		KillWaves(play, true);
		Assert.False(MainMenu.locationChanged);
		Assert.True(MainMenu.companyFin);
		Assert.Equal(201, Play.Player.companyStage);
		play.Do("click btn_Continue");
		Assert.Equal("Final", Engine.activeScene);
	}

	[Fact]
	public void LifeAtZeroShowsTheDefeat()
	{
		Play play = Battle();
		// With no shots for 40 s the base falls to 0, the defeat caption shows 0%, and the stage
		// stays at 1.
		play.Do("wait 40");
		string shown = play.Show();
		Assert.Contains("txt_Life: 0", shown);
		Assert.Contains("lbl_Caption: Defeat", shown);
		Assert.Contains("txt_WinLifeValue: 0%", shown);
		Assert.Equal(1, Play.Player.stage);
		play.Do("click btn_Continue");
		Assert.Equal("MapUpgradeTree", Engine.activeScene);
	}

	[Fact]
	public void PauseStopsTheBugsAndTheBackgroundPauses()
	{
		Play play = Battle();
		// While paused, the first bug's position holds for two seconds; after resume it moves
		// again and the pause panel's Resume button is gone.
		play.Do("wait 3", "click btn_Pause");
		Vector3 at = Game.Enemies.First.Value.transform.position;
		play.Do("wait 2");
		Assert.Equal(at, Game.Enemies.First.Value.transform.position);
		Assert.Contains("btn_Resume", play.Show());

		play.Do("click tgl_Sound", "click tgl_Music", "click btn_Resume", "wait 1");
		Assert.NotEqual(at, Game.Enemies.First.Value.transform.position);
		Assert.DoesNotContain("btn_Resume", play.Show());
		// Both toggles clicked while paused mute sound and music, and the listener volume drops to
		// 0.
		Assert.True(Play.Player.muteSound && Play.Player.muteMusic);
		Assert.Equal(0, AudioListener.volume);

		// Sending the app to the background pauses the game by itself; Exit then returns to the
		// map with timeScale set back to 1.
		play.Do("background");
		Assert.True(Game.gamePaused);
		Assert.Contains("btn_Resume", play.Show());
		play.Do("click btn_Exit");
		Assert.Equal("MapUpgradeTree", Engine.activeScene);
		Assert.Equal(1, Time.timeScale);
	}
}
