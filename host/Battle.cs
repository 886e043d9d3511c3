// The battle scene "GameOnLevel" and its prefabs: the guns, the laser tower, the enemies by
// EnemyType name, bullets, effects, the special weapons' bombs and tails.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Build;

/// <summary>
/// Builds the battle scene and the prefabs it uses. Scene reads static fields that are assigned
/// only inside the callback that Prefabs hands to Engine.Prefab, so that callback must have run
/// before Scene builds the battle.
/// </summary>
public static class Battle
{
	/// <summary>
	/// Shared between the prefab callback, which fills them, and Scene, which wires them into
	/// GameOnLevel; they stay null until the callback runs.
	/// </summary>
	static GameObject bullet, fatalShot, bugExplosion, bugExplosionFreeze, sparkles, kamikadzeExplosion, ball1, ball2, bossWarning;
	static GameObject[] specialWeapons, tails;
	/// <summary>
	/// One `effect` controller is shared by every effect prefab and by SW_Explosion; one `bomb`
	/// controller is shared by every tail's bomb.
	/// </summary>
	static AnimatorController effect, bomb;

	/// <summary>
	/// Sounds are looked up by name on each call, and nothing here caches them.
	/// </summary>
	static AudioClip Clip(string name) { return Resources.Load<AudioClip>(name); }

	// Enemies: walk, an optional wind-up, the attack that hits the base, death, and the boss's
	// summons; the worm's surges and die particles come from its own events.
	static AnimatorController EnemyAnimator(bool worm)
	{
		// Each call returns a new controller, so every enemy prefab gets its own. The worm is
		// first built with the plain variant, and then its controller is replaced with the worm
		// one.
		AnimatorController a = new AnimatorController();
		// The worm's walk is slower to loop (1.2 instead of 1) and sends WalkReset at the start of
		// each loop.
		a.states.Add(worm ? State("Walk", 1.2f, true, null, (0f, "WalkReset")) : State("Walk", 1, true));
		a.states.Add(State("Idle", 1, true));
		a.states.Add(State("GetReadyForAttack", 0.5f, false, "Idle"));
		// HitBase is sent halfway through the attack, not at its end, and then the state falls
		// back to Idle.
		a.states.Add(State("Attack", 0.6f, false, "Idle", (0.5f, "HitBase")));
		// Both variants end in Dead, which loops, so a dead enemy stays there until something else
		// moves it.
		a.states.Add(worm ? State("Die", 1, false, "Dead", (0.1f, "PlayDieParticles")) : State("Die", 0.8f, false, "Dead"));
		a.states.Add(State("Dead", 1, true));
		a.states.Add(State("CallEnemies", 1, false, "Idle", (0.5f, "GenerateWave")));
		// The integer parameter "state" drives walking: 1 stops in Idle, 2 starts the wind-up, and
		// 0 (from Idle) walks again. GetReadyForAttack then falls through to Idle on its own.
		a.transitions.Add(When("Walk", "state", 1, "Idle"));
		a.transitions.Add(When("Walk", "state", 2, "GetReadyForAttack"));
		a.transitions.Add(When("Idle", "state", 0, "Walk"));
		// Attack and CallEnemies start only from Idle, so a walking enemy must first be stopped
		// through "state".
		a.transitions.Add(Trigger("Idle", "Attack", "Attack"));
		a.transitions.Add(Trigger("Idle", "CallEnemies", "CallEnemies"));
		// Unlike every other transition, Die names no source state.
		a.transitions.Add(Trigger(null, "Die", "Die"));
		return a;
	}

	/// <summary>
	/// A one-shot sprite effect. The shared `effect` controller plays for 0.5 and sends
	/// DestroyCommand at its end. `pooled` only sets whether DestroyObjectCommand skips the object
	/// pool. This must run after Prefabs has assigned `effect`.
	/// </summary>
	static GameObject Effect(string name, bool pooled = true)
	{
		GameObject g = Obj(name, null, typeof(SpriteRenderer), typeof(Animator), typeof(DestroyObjectCommand), typeof(PoolableObject));
		g.GetComponent<Animator>().controller = effect;
		g.GetComponent<DestroyObjectCommand>().notUseObjectPool = !pooled;
		return g;
	}

	public static void Prefabs()
	{
		// Both controllers are created before the callback is registered, because Effect,
		// SpecialWeapon and the tails read them.
		effect = new AnimatorController();
		effect.states.Add(State("Play", 0.5f, false, null, (1f, "DestroyCommand")));
		bomb = new AnimatorController();
		// The bomb falls for swFall and sends Coll at 0.95 of it, just before DestroyCommand at
		// the end, so the hit lands before the bomb is removed.
		bomb.states.Add(State("Fall", swFall, false, null, (0.95f, "Coll"), (1f, "DestroyCommand")));
		Engine.Prefab(() =>
		{
			// Effects come first because the bullet and every enemy store references to them.
			fatalShot = Effect("FatalShot");
			bugExplosion = Effect("BugExplosion");
			bugExplosionFreeze = Effect("BugExplosionFreeze");
			sparkles = Effect("Sparkles");
			kamikadzeExplosion = Effect("KamikadzeExplosion");

			// The bullet holds fatalShot, so it must follow the effects, and every Gun holds the
			// bullet.
			bullet = Obj("Bullet", null, typeof(SpriteRenderer), typeof(Rigidbody), typeof(SphereCollider), typeof(Gun_Bullet));
			bullet.GetComponent<SphereCollider>().radius = 0.15f;
			bullet.GetComponent<Gun_Bullet>().fatalShotPrfab = fatalShot.transform;
			bullet.layer = LayerMask.NameToLayer("Bullets_Explosions");

			// The balls must exist before the shooting enemies and the shooting boss take them.
			ball1 = Ball("ShootingBall_1");
			ball2 = Ball("ShootingBall_2");

			Gun("Gun_1", 1);
			Gun("Gun_2", 2);
			LaserTower();

			// The arguments are life, speed, attack, wind-up and range. For example, Bug_102 has
			// 18 life, speed 0.8, attack 5 and a wind-up, and its pushEffect of 0.6 is set
			// afterwards on the returned component.
			Enemy<Enemy>("Bug_101", 10, 1, 3, false, 0);
			Enemy<Enemy>("Bug_102", 18, 0.8f, 5, true, 0).pushEffect = 0.6f;
			Enemy_Kamikadze k = Enemy<Enemy_Kamikadze>("Bug_103", 8, 1.6f, 8, false, 0);
			k.HitExplosionPrefab = kamikadzeExplosion.transform;
			k.smokeTrail = Obj("smokeTrail", k.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			// The shooters get ranges 6 and 8. Shooter then gives each its ball and muzzle point.
			Shooter(Enemy<Enemy_Shooting>("Bug_201", 14, 0.9f, 2, false, 6), ball1);
			Shooter(Enemy<Enemy_Shooting>("Bug_202", 22, 0.8f, 3, true, 8), ball2);
			// Boss runs after Enemy and overrides pushEffect with 0.1, among its other boss-wide
			// settings.
			Boss(Enemy<Enemy_Boss>("Boss_1", 150, 0.7f, 10, true, 0));
			Enemy_Boss_Shooting bs = Enemy<Enemy_Boss_Shooting>("Boss_Shooting", 200, 0.6f, 8, true, 7);
			Boss(bs);
			// Boss does not touch shootBall, so this can follow it. The boss muzzle sits at (-1,
			// 2), higher than a shooter's (-0.5, 1.2), to go with the boss's double scale.
			bs.shootBall = ball2.transform;
			bs.shootFromPoint = Obj("shootFromPoint", bs.transform).At(-1, 2).transform;
			// Boss sees the worm type and turns position changes off for it only.
			Enemy_Boss_Worm worm = Enemy<Enemy_Boss_Worm>("Boss_Worm", 300, 1.5f, 15, false, 0);
			Boss(worm);
			// This replaces the plain controller that Enemy gave the worm.
			worm.GetComponent<Animator>().controller = EnemyAnimator(true);
			worm.walkingParticles = Obj("walkingParticles", worm.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			worm.attackParticles = Obj("attackParticles", worm.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			worm.dieParticles = Obj("dieParticles", worm.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();

			// The warning is a UI object that shows for 3 and then sends DestroyCommand. It is
			// destroyed rather than pooled, and destroyParent is false, so only the warning object
			// itself goes.
			bossWarning = Ui("gui_BossWarning", null, typeof(Animator), typeof(DestroyObjectCommand));
			bossWarning.GetComponent<Animator>().controller = new AnimatorController();
			bossWarning.GetComponent<Animator>().controller.states.Add(State("Show", 3, false, null, (1f, "DestroyCommand")));
			bossWarning.GetComponent<DestroyObjectCommand>().notUseObjectPool = true;
			bossWarning.GetComponent<DestroyObjectCommand>().destroyParent = false;
			Label(bossWarning.transform, "txt_BossWarning", "The boss is coming!", "bosswarning");

			// The special weapons: what explodes, freezes or gasses, and the falling bomb (its
			// tail) whose first child calls Coll and then goes back to the pool.
			specialWeapons = new[] { SpecialWeapon<SW_Explosion>("SW_Explosion", 1.5f), SpecialWeapon<SW_Freeze>("SW_Freeze", 1.5f), SpecialWeapon<SW_Gas>("SW_Gas", 2) };
			// One tail per weapon, built in the same order, so tails[i] belongs to
			// specialWeapons[i]; Scene pairs them by that index.
			tails = specialWeapons.Select(w =>
			{
				// The tail is an empty parent. Its first child, the bomb, carries the animator and
				// an SW_Tail that points back at its weapon.
				GameObject tail = Obj(w.name + "Tail", null);
				GameObject b = Obj("bomb", tail.transform, typeof(SpriteRenderer), typeof(Animator), typeof(SW_Tail), typeof(DestroyObjectCommand));
				b.GetComponent<Animator>().controller = bomb;
				b.GetComponent<SW_Tail>().sw = w.transform;
				return tail;
			}).ToArray();
			return null;
		});
	}

	/// <summary>
	/// Length of the bomb's Fall state.
	/// </summary>
	const float swFall = 0.6f;

	/// <summary>
	/// Sets the weapon's radius. Only SW_Explosion gets the shared effect animator and a
	/// DestroyObjectCommand, so it removes itself after playing; Freeze and Gas get a
	/// ParticleSystem instead.
	/// </summary>
	static GameObject SpecialWeapon<T>(string name, float radius) where T : SW_Weapon
	{
		GameObject g = Obj(name, null, typeof(SpriteRenderer), typeof(T));
		g.GetComponent<T>().radius = radius;
		if (typeof(T) == typeof(SW_Explosion)) { g.AddComponent<Animator>().controller = effect; g.AddComponent<DestroyObjectCommand>(); }
		else g.AddComponent<ParticleSystem>();
		return g;
	}

	static GameObject Ball(string name)
	{
		return Obj(name, null, typeof(SpriteRenderer), typeof(ParticleSystem), typeof(Enemy_ShootingBall));
	}

	/// <summary>
	/// Builds a gun and registers it in Resources under its name. Its barrel, bulletPos and
	/// muzzleFlash arrays all have `barrels` entries and line up by index.
	/// </summary>
	static void Gun(string name, int barrels)
	{
		GameObject g = Obj(name, null, typeof(AudioSource), typeof(Gun));
		Resources.Add(name, g);
		g.GetComponent<AudioSource>().clip = Clip("gun_shot");
		Gun gun = g.GetComponent<Gun>();
		gun.bulletSpeed = 20;
		gun.bulletPrefab = bullet.GetComponent<Gun_Bullet>();
		gun.gunHead = Obj("gunHead", g.transform).transform;
		gun.barrel = new Transform[barrels];
		gun.bulletPos = new Transform[barrels];
		gun.muzzleFlash = new SpriteRenderer[barrels];
		for (int i = 0; i < barrels; i++)
		{
			// The barrel height is 0.2 - 0.4·i·(barrels-1). With one barrel it is 0.2. With two
			// barrels it is 0.2 for i=0 and -0.2 for i=1, one above and one below the head.
			gun.barrel[i] = Obj("barrel_" + i, gun.gunHead).At(0.5f, 0.2f - 0.4f * i * (barrels - 1)).transform;
			// Bullets start 1 unit along each barrel, and the muzzle flash is parented to that
			// point.
			gun.bulletPos[i] = Obj("bulletPos_" + i, gun.barrel[i]).At(1, 0).transform;
			gun.muzzleFlash[i] = SpriteObj("muzzleFlash_" + i, gun.bulletPos[i], "muzzle_flash");
		}
	}

	/// <summary>
	/// The laser tower fills the same fields as a gun, with one barrel. Its muzzle flash array is
	/// empty, so any loop over the flashes finds none.
	/// </summary>
	static void LaserTower()
	{
		GameObject g = Obj("LaserTower", null, typeof(AudioSource), typeof(Gun_LaserTower));
		Resources.Add("LaserTower", g);
		Gun_LaserTower t = g.GetComponent<Gun_LaserTower>();
		t.gunHead = Obj("gunHead", g.transform).At(0, 0.5f).transform;
		t.barrel = new[] { Obj("barrel", t.gunHead).transform };
		t.bulletPos = new[] { Obj("bulletPos", t.barrel[0]).At(0, 0, 0.8f).transform };
		t.muzzleFlash = new SpriteRenderer[0];
		t.laserBeam = Obj("laserBeam", g.transform, typeof(SpriteRenderer), typeof(Gun_LaserBeam)).GetComponent<Gun_LaserBeam>();
		t.lbStart = SpriteObj("lbStart", g.transform, "laser_start");
		t.lbEnd = SpriteObj("lbEnd", g.transform, "laser_end");
		// Groups the beam with its start and end sprites.
		t.LaserBeamSprites = new[] { t.laserBeam.GetComponent<SpriteRenderer>(), t.lbStart, t.lbEnd };
	}

	/// <summary>
	/// Builds an enemy of type T and registers it in Resources under its name. Its sprite and its
	/// "_attack" and "_die" clips are loaded by that same name.
	/// </summary>
	static T Enemy<T>(string name, float life, float speed, float attack, bool getReady, float range) where T : Enemy
	{
		GameObject g = Obj(name, null, typeof(SpriteRenderer), typeof(Animator), typeof(BoxCollider), typeof(AudioSource), typeof(T), typeof(PoolableObject));
		g.layer = LayerMask.NameToLayer("Enemies");
		Resources.Add(name, g);
		g.GetComponent<SpriteRenderer>().sprite = Sprite(name);
		g.GetComponent<Animator>().controller = EnemyAnimator(false);
		BoxCollider box = g.GetComponent<BoxCollider>();
		// The box rises from the feet to 2 units and is 10 deep along z.
		box.center = new Vector3(0, 1, 0);
		box.size = new Vector3(1.4f, 2, 10);
		T e = g.GetComponent<T>();
		// Both life values are set, so the enemy starts at full life.
		e.life = e.curLife = life;
		e.moveSpeed = speed;
		e.attackPower = attack;
		e.hasGetReadyAnim = getReady;
		e.attackRange = range;
		e.explosionPrefab = bugExplosion.transform;
		e.freezeExplPrefab = bugExplosionFreeze.transform;
		e.attackHitEffect = sparkles.transform;
		// The bar and its front plane sit at the same spot above the enemy.
		e.lifeBar = SpriteObj("lifeBar", g.transform, "life_bar").gameObject.At(0, 2.3f).GetComponent<SpriteRenderer>();
		e.lifeBarFrontPlane = SpriteObj("lifeBarFront", g.transform, "life_bar_front").gameObject.At(0, 2.3f).GetComponent<SpriteRenderer>();
		// The attack point is on the negative-x side, which is where Scene places the base at x =
		// -6.
		e.attackPoint = Obj("attackPoint", g.transform).At(-0.7f, 0.5f).transform;
		e.explosionPositionT = Obj("explosionPosition", g.transform).At(0, 1).transform;
		e.AttackSounds = new[] { Clip(name + "_attack") };
		e.DieSounds = new[] { Clip(name + "_die") };
		return e;
	}

	static void Shooter(Enemy_Shooting e, GameObject ball)
	{
		e.shootBall = ball.transform;
		e.shootFromPoint = Obj("shootFromPoint", e.transform).At(-0.5f, 1.2f).transform;
	}

	/// <summary>
	/// Enemy already added one AudioSource, so every boss ends up with two. The boss is also scaled
	/// to twice its size.
	/// </summary>
	static void Boss(Enemy_Boss b)
	{
		b.gameObject.AddComponent<AudioSource>();
		b.callEnemiesSound = Clip("boss_call");
		b.changePosition = !(b is Enemy_Boss_Worm);
		b.changeMoveSpeed = 2;
		b.changePosDelay = 6;
		b.delayBtwActions = 1.5f;
		b.attackRate = 0.5f;
		b.pushEffect = 0.1f;
		b.transform.localScale = new Vector3(2, 2, 1);
	}

	/// <summary>
	/// Builds the battle scene. This must run after the prefab callback, because it reads bullet,
	/// bossWarning, specialWeapons, tails and the other prefab fields.
	/// </summary>
	public static void Scene()
	{
		GameObject pool = Obj("ObjectPool", null, typeof(ObjectPool));
		Camera cam = Camera(5);
		cam.gameObject.AddComponent<CameraSizeSetUP>();
		cam.gameObject.AddComponent<ShakeCamera>();

		SpriteRenderer level = SpriteObj("levelPlane", null, "lvl_01");
		level.gameObject.AddComponent<RendererSortingLayer>().sortingLayerName = "Background";
		SpriteRenderer basePlane = SpriteObj("basePlane", null, "base_0");
		GameObject baseObject = Obj("Base", null).At(-6, 0);

		GameObject canvas = Obj("Canvas", null, typeof(RectTransform), typeof(Canvas));
		Transform c = canvas.transform;
		// The GameOnLevel object gets four separate AudioSources.
		GameObject gameObject = Obj("GameOnLevel", null, typeof(AudioSource), typeof(AudioSource), typeof(AudioSource), typeof(AudioSource));
		GameOnLevel game = gameObject.AddComponent<GameOnLevel>();
		game.canvas = canvas.GetComponent<Canvas>();
		game.basePositionT = baseObject.transform;
		// Adds twenty inactive particle children named particles_01 to particles_20; the "00"
		// format pads single digits.
		game.levelParticles = Enumerable.Range(1, 20).Select(i => Obj("particles_" + i.ToString("00"), level.transform, typeof(ParticleSystem))).Select(g => { g.SetActive(false); return g.GetComponent<ParticleSystem>(); }).ToArray();
		// Loads base_0 to base_4, and the base plane starts at index 0.
		game.baseSprites = Enumerable.Range(0, 5).Select(i => Sprite("base_" + i)).ToArray();
		basePlane.sprite = game.baseSprites[0];
		// Written with global:: because the bare name Prefabs would mean this class's own Prefabs
		// method.
		game.gui_LoadingScreenPrefab = global::Prefabs.LoadingScreen;
		game.bossWarningPrefab = bossWarning;
		game.baseHitSounds = new[] { Clip("base_hit") };
		game.enemyHitSounds = new[] { Clip("bug_hit") };
		game.WinMusic = Clip("win");
		game.DefeatMusic = Clip("defeat");
		game.swReloadSound = Clip("sw_reload");
		game.objectsToPool = new ObjectsToPoolStruct
		{
			Bullet = bullet, FatalShot = fatalShot, BugExplosion = bugExplosion, BugExplosionFreeze = bugExplosionFreeze,
			ShootingBall_1 = ball1, ShootingBall_2 = ball2, Sparkles = sparkles, KamikadzeExplosion = kamikadzeExplosion,
		};

		// The field: holding it fires the gun at the pointer.
		GameObject field = Ui("field", c, typeof(Image));
		// Down and up on the field go to the game as two separate calls, so the game decides what
		// holding in between does.
		Pointer(field, EventTriggerType.PointerDown, game.OnFieldMouseDown);
		Pointer(field, EventTriggerType.PointerUp, game.OnFieldMouseUp);

		GameObject hit = Ui("BaseHitSlats", c, typeof(Image), typeof(CanvasGroup));
		game.baseHitSlats = hit.AddComponent<BaseHitGUI>();

		// Empty labels, for the game to fill in at runtime.
		Label(c, "txt_Day", "");
		Label(c, "txt_Wave", "");
		Label(c, "txt_Money", "");
		Label(c, "txt_Life", "");
		Ui("LifeBarFull", c, typeof(Image));
		Btn(c, "btn_Pause", "Pause", "pause", game.OnPuseButtonClick);

		// Listed in the same order as specialWeapons, since index i ties a button to weapon i.
		string[] names = { "Button_swExplosion", "Button_swFreeze", "Button_swGas" };
		game.SpecWeapons = new System.Collections.Generic.List<SpecWeapon>();
		for (int i = 0; i < 3; i++)
		{
			// Copies i into a local, so each lambda keeps its own index. Capturing the shared
			// for-loop variable would leave every lambda with 3.
			int type = i;
			Button b = Btn(c, names[i], null, null, null);
			Pointer(b.gameObject, EventTriggerType.PointerDown, () => game.OnSpecWeaponMouseDown(type));
			Pointer(b.gameObject, EventTriggerType.PointerUp, game.OnSpecialWeaponMouseUp);
			Pointer(b.gameObject, EventTriggerType.PointerEnter, () => game.OnSpecialWeaponMouseEnter(type));
			Pointer(b.gameObject, EventTriggerType.PointerExit, () => game.OnSpecialWeaponMouseExit(type));
			GameObject timer = Ui("SW_Timer", b.transform, typeof(Image), typeof(SW_Timer));
			// Adds ten line_ images under each timer.
			for (int k = 0; k < 10; k++) Ui("line_" + k, timer.transform, typeof(Image));
			// The gizmo sits at the scene root, is named after its weapon, and turns at 90.
			GameObject gizmo = SpriteObj("gizmo_" + specialWeapons[i].name, null, "sw_gizmo").gameObject;
			gizmo.AddComponent<SW_GizmoRotation>().rotSpeed = 90;
			game.SpecWeapons.Add(new SpecWeapon { name = specialWeapons[i].name, gizmo = gizmo, prefab = specialWeapons[i].transform, tail = tails[i].transform });
		}

		// Panel leaves the panel inactive, so the pause and win/defeat panels start hidden.
		game.guiPause = Panel(c, "guiPause").gameObject;
		Transform p = game.guiPause.transform;
		Label(p, "lbl_Pause", "Pause", "pause");
		Btn(p, "btn_Resume", "Resume", "resume", game.OnResumeClick);
		Btn(p, "btn_Exit", "Exit", "exit", game.OnExitClick);
		Tgl(p, "tgl_Sound", "Sound off", "soundoff", null, game.OnSoundToggle);
		Tgl(p, "tgl_Music", "Music off", "musicoff", null, game.OnMusicToggle);

		game.guiWinDefeat = Panel(c, "guiWinDefeat").gameObject;
		p = game.guiWinDefeat.transform;
		Label(p, "txt_EndlessMode", "Endless mode", "endlessmode");
		Label(p, "lbl_Caption", "");
		Transform content = Ui("Content", p, typeof(Image)).transform;
		Label(content, "txt_WinDay", "");
		Label(content, "lbl_WinLife", "Life", "lifelabel");
		Label(content, "txt_WinLifeValue", "");
		Label(content, "txt_WinLifeMoney", "");
		Label(content, "lbl_WinKills", "Kills", "killslabel");
		Label(content, "txt_WinKillsValue", "");
		Label(content, "txt_WinKillsMoney", "");
		Label(content, "lbl_WinTotal", "Total", "totallabel");
		Label(content, "txt_WinTotalMoney", "");
		Btn(content, "btn_Continue", "Continue", "continue", game.OnContinueClick);
	}
}
