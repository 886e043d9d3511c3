// The special weapons, the kamikaze and shooting bugs, and the bosses.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

/// <summary>
/// Plays real battles through Play's script commands. Battle starts a fight and can adjust the
/// player first, Do runs waits and pointer events on named buttons, and Show lists the visible UI.
/// Weapons are dragged from their buttons onto the bug with the smallest x. Most tests then advance
/// time in small steps and poll the scene for states, pooled effects, camera moves, money and base
/// life, and stop after a fixed number of steps so that an event that never happens fails an
/// assertion.
/// </summary>
public class WeaponTests
{
	// Drags the weapon from its button onto the field at the enemy.
	static void Drop(Play play, string button, Enemy at)
	{
		play.Do("down " + button, AimAt(at), "exit " + button, "up " + button);
	}

	static Enemy Front() { return Game.Enemies.OrderBy(e => e.transform.position.x).First(); }

	// A battle with the property at level 1; the weapon is dropped on the front bug of the first wave.
	static Play DropOnFront(string property, string button, out Enemy target)
	{
		// The weapon's property is set to level 1 before the battle. The wait of 7 seconds lets
		// the first wave walk onto the field.
		Play play = Battle(p => p.SetPropLevel(p.GetPropByName(property), 1));
		play.Do("wait 7");
		target = Front();
		Drop(play, button, target);
		return play;
	}

	/// <summary>
	/// Pooled objects stay in the scene while inactive, so only the active flag shows that an
	/// effect is playing.
	/// </summary>
	static bool Active(string name) { return Engine.SceneObjects().Any(g => g.name == name && g.activeSelf); }

	[Fact]
	public void AirStrikeHitsTheBugsUnderItAndTheButtonReloads()
	{
		Play play = Battle();
		play.Do("wait 7");
		Enemy target = Front();
		Vector3 camera = Camera.main.transform.position;
		Drop(play, "Button_swExplosion", target);
		// After a drop the button is disabled and shows its reload timer. A second later the
		// camera has moved, and soon the money rises above the starting 100 from the kills.
		Assert.Contains("Button_swExplosion (disabled)", play.Show());
		Assert.True(Host.Control("Button_swExplosion/SW_Timer"));
		play.Do("wait 1");
		Assert.NotEqual(camera, Camera.main.transform.position);
		play.Do("wait 0.3");
		Assert.True(Play.Player.money > 100);

		// About 18 seconds after the drop, the timer is between 0.8 and 1 and the button is still
		// disabled. Two seconds later the button is enabled again and the fourth AudioSource plays
		// sw_reload.
		play.Do("wait 17");
		Assert.Contains("Button_swExplosion (disabled)", play.Show());
		Assert.InRange(Host.Control("Button_swExplosion/SW_Timer").GetComponent<SW_Timer>().value, 0.8f, 1);
		play.Do("wait 2");
		Assert.DoesNotContain("Button_swExplosion (disabled)", play.Show());
		AudioSource gui = Game.GetComponents<AudioSource>()[3];
		Assert.Equal("sw_reload", gui.clip.name);
		Assert.True(gui.isPlaying);

		// The pooled bombs fall again.
		int money = Play.Player.money;
		Drop(play, "Button_swExplosion", Front());
		play.Do("wait 1.3");
		Assert.True(Play.Player.money > money);
	}

	[Fact]
	public void ReleasingOverTheButtonCancelsAndAReloadingWeaponIgnoresThePress()
	{
		Play play = Battle();
		play.Do("wait 7");
		GameObject gizmo = Game.SpecWeapons[0].gizmo;
		// While the button is held, the gizmo is shown. Releasing over the button hides it, spends
		// nothing, earns no money and leaves the weapon ready.
		play.Do("down Button_swExplosion", AimAt(Front()));
		Assert.True(gizmo.activeSelf);
		play.Do("up Button_swExplosion", "wait 1.5");
		Assert.False(gizmo.activeSelf);
		Assert.Equal(100, Play.Player.money);
		Assert.True(Game.SpecWeapons[0].isReady);

		// Once the weapon has fired and is reloading, a press on its button no longer shows the
		// gizmo.
		Drop(play, "Button_swExplosion", Front());
		play.Do("down Button_swExplosion");
		Assert.False(gizmo.activeSelf);
		play.Do("exit Button_swExplosion", "up Button_swExplosion");
		Assert.False(gizmo.activeSelf);
	}

	[Fact]
	public void CryoBombFreezesAndAFrozenBugShattersOrThaws()
	{
		Play play = DropOnFront("Freeze", "Button_swFreeze", out Enemy target);
		play.Do("wait 1.2");
		// The frozen bug turns blue and stays where it is.
		Assert.Equal(Enemy.EnemyState.freeze, target.eState);
		Assert.Equal(Color.blue, target.GetComponent<SpriteRenderer>().color);
		Vector3 at = target.transform.position;
		play.Do("wait 1");
		Assert.Equal(at, target.transform.position);

		// A shot on a frozen bug hits harder; one that dies frozen shatters.
		target.Hit(1);
		Assert.False(target.gameObject.activeSelf);
		Assert.True(Active("BugExplosionFreeze"));
		Assert.Equal(Color.white, target.GetComponent<SpriteRenderer>().color);
		// Back from the pool, the bug takes plain damage again.
		for (int i = 0; i < 60 && !target.gameObject.activeSelf; i++) play.Do("wait 0.5");
		float life = target.curLife;
		target.Hit(1);
		Assert.Equal(life - 1, target.curLife);

		play = DropOnFront("Freeze", "Button_swFreeze", out target);
		// A bug that survives the cryo bomb walks again after 4 seconds, is no longer blue and has
		// between 0.1 and 1 life left.
		play.Do("wait 4");
		Assert.Equal(Enemy.EnemyState.walking, target.eState);
		Assert.InRange(target.curLife, 0.1f, 1);
		Assert.NotEqual(Color.blue, target.GetComponent<SpriteRenderer>().color);
	}

	[Fact]
	public void GasBombDamagesOverTimeAndSlowsDown()
	{
		Play play = DropOnFront("Gas", "Button_swGas", out Enemy target);
		play.Do("wait 0.9");
		float life = target.curLife, x = target.transform.position.x;
		play.Do("wait 1");
		// Over one second, the gas removes 4 to 6 life, and the bug covers only 40 to 60 percent
		// of its normal distance.
		Assert.InRange(life - target.curLife, 4, 6);
		Assert.InRange(x - target.transform.position.x, 0.4f * target.moveSpeed, 0.6f * target.moveSpeed);
	}

	[Fact]
	public void KamikazeBugsExplodeOnTheBaseAndCountAsKilled()
	{
		// Kamikaze bugs first appear on stage 21. The money is still 100 when the first one shows
		// up.
		Play play = Battle(p => p.SetCompanyStage(21));
		Enemy kamikaze = null;
		for (int i = 0; i < 60 && kamikaze == null; i++)
		{
			play.Do("wait 0.5");
			kamikaze = Game.Enemies.FirstOrDefault(e => e is Enemy_Kamikadze);
		}
		Assert.Equal(100, Play.Player.money);
		Enemy[] wave = Game.Enemies.Where(e => e is Enemy_Kamikadze).ToArray();
		while (wave.Any(Game.Enemies.Contains)) play.Do("wait 0.1");
		// Each bug that blows up on the base still pays 10, as if it had been killed.
		Assert.Equal(100 + 10 * wave.Length, Play.Player.money);
		Assert.True(Active("KamikadzeExplosion"));
		Assert.False(kamikaze.GetComponent<SpriteRenderer>().enabled);
	}

	[Fact]
	public void ShootingBugsFireBallsInAnArcToTheBase()
	{
		Play play = Battle(p => p.SetCompanyStage(41));
		GameObject ball = null;
		// Waits up to 40 seconds for an active ball from a shooting bug. After that, the ball's
		// highest point is tracked until it goes back into the pool.
		for (int i = 0; i < 400 && ball == null; i++)
		{
			play.Do("wait 0.1");
			ball = Engine.SceneObjects().FirstOrDefault(g => g.name == "ShootingBall_1" && g.activeSelf);
		}
		Enemy_ShootingBall b = ball.GetComponent<Enemy_ShootingBall>();
		float startY = ball.transform.position.y, topY = startY;
		int life = int.Parse(Play.Find<Text>("txt_Life").text);
		while (ball.activeSelf)
		{
			topY = Mathf.Max(topY, ball.transform.position.y);
			play.Do("wait 0.05");
		}
		// The arc rises 2.5 to 3.1 above the launch height, and the hit costs the base at least 2
		// life.
		Assert.InRange(topY - startY, 2.5f, 3.1f);
		Assert.True(int.Parse(Play.Find<Text>("txt_Life").text) <= life - 2);
	}

	[Fact]
	public void TheBossComesAfterTheWavesSummonsWavesAndMoves()
	{
		Play play = Battle(p => p.SetCompanyStage(10));
		KillWaves(play);
		Enemy_Boss boss = (Enemy_Boss)Game.bossEnemy;
		Assert.Contains("txt_BossWarning: The boss is coming!", play.Show());
		// After the waves on stage 10, the boss has 150 × 1.5 = 225 life and starts at full life.
		Assert.Equal(150 * 1.5f, boss.life, 2);
		Assert.Equal(boss.life, boss.curLife);

		bool summoned = false, moved = false;
		float targetY = boss.transform.position.y;
		// Polls for up to 60 seconds. The boss must summon other bugs and walk more than 0.5 away
		// from its starting height, and by then the base must have lost life.
		for (int i = 0; i < 120 && !(summoned && moved); i++)
		{
			play.Do("wait 0.5");
			summoned |= Game.Enemies.Count > 1;
			moved |= boss.eState == Enemy.EnemyState.walking && Mathf.Abs(boss.transform.position.y - targetY) > 0.5f;
		}
		Assert.True(summoned);
		Assert.True(moved);
		Assert.True(int.Parse(Play.Find<Text>("txt_Life").text) < 100);

		KillWaves(play, true);
		Assert.Contains("lbl_Caption: Level completed", play.Show());
	}

	[Fact]
	public void TheShootingBossAndTheWormComeOnTheirStages()
	{
		// Stage 70 brings the shooting boss, which fires ShootingBall_2. Stage 140 brings the
		// worm.
		Play play = Battle(p => p.SetCompanyStage(70));
		KillWaves(play);
		Assert.IsType<Enemy_Boss_Shooting>(Game.bossEnemy);
		bool ball = false;
		for (int i = 0; i < 120 && !ball; i++)
		{
			play.Do("wait 0.5");
			ball = Active("ShootingBall_2");
		}
		Assert.True(ball);

		play = Battle(p => p.SetCompanyStage(140));
		KillWaves(play);
		Enemy_Boss_Worm worm = Assert.IsType<Enemy_Boss_Worm>(Game.bossEnemy);
		play.Do("wait 2");
		Assert.True(worm.walkingParticles.isPlaying);
		Vector3 camera = Camera.main.transform.position;
		// A hit far above the worm's life kills it; within 0.3 seconds its death particles play
		// and the camera has moved.
		worm.Hit(100000);
		play.Do("wait 0.3");
		Assert.True(worm.dieParticles.isPlaying);
		Assert.NotEqual(camera, Camera.main.transform.position);
	}
}
