/*
 * Runs a boss's attack state as a rotation of three actions: an attack, a call for an enemy wave
 * from game.bossTemplate, and a move to one of six preset points. Each action has its own
 * cooldown, and they also share lastTimeAction, so a new action starts only after delayBtwActions
 * and only while the animator is in Idle. lastAction records the last action and sets the order
 * the next attempt tries them in.
 */
using UnityEngine;
	
public class Enemy_Boss : Enemy {

	public bool		callEnemies = true;			// Может ли босс вызывать врагов (БД)

	private int		curWave;				// Номер текущей волны
	private float	callEnemieslastTime;

	public bool		changePosition;			// Может ли босс менять позицию (БД)
	public float	changeMoveSpeed;
	private float	lastChngePosTime;
	private int		curPosIndex;
	public float	changePosDelay;			// Задержка между сменами позиции

	public float	delayBtwActions;		// Задержка между действиями
	private float	lastTimeAction;

	private Vector3[]		changePositions;
	
	private AudioSource		audioSourceCallEnemies;
	public AudioClip		callEnemiesSound;


	protected override void Awake () {
		base.Awake ();

		curWave = 1;

		// Six points in two columns, one at moveTarget.x and one a fifth of the gap between
		// ScreenPositions[1].x and [2].x beyond it, each with a row 3.5 below
		// ScreenPositions[1].y, a row 2 above ScreenPositions[0].y and a row halfway between; z is
		// a tenth of y.
		if (changePosition) {
			changePositions = new[]{
				new Vector3(moveTarget.x, game.ScreenPositions[1].y - 3.5f, (game.ScreenPositions[1].y - 3.5f) * 0.1f),
				new Vector3(moveTarget.x, game.ScreenPositions[0].y + (game.ScreenPositions[1].y - 3.5f - game.ScreenPositions[0].y + 2) / 2, 
					(game.ScreenPositions[0].y + (game.ScreenPositions[1].y - 3.5f - game.ScreenPositions[0].y + 2) / 2) * 0.1f),
				new Vector3(moveTarget.x, game.ScreenPositions[0].y + 2, (game.ScreenPositions[0].y + 2) * 0.1f),

				new Vector3(moveTarget.x + (game.ScreenPositions[1].x - game.ScreenPositions[2].x) / 5, 
					game.ScreenPositions[1].y - 3.5f, (game.ScreenPositions[1].y - 3.5f) * 0.1f),
				new Vector3(moveTarget.x + (game.ScreenPositions[1].x - game.ScreenPositions[2].x) / 5, 
					game.ScreenPositions[0].y + (game.ScreenPositions[1].y - 3.5f - game.ScreenPositions[0].y + 2) / 2, 
					(game.ScreenPositions[0].y + (game.ScreenPositions[1].y - 3.5f - game.ScreenPositions[0].y + 2) / 2) * 0.1f),
				new Vector3(moveTarget.x + (game.ScreenPositions[1].x - game.ScreenPositions[2].x) / 5, game.ScreenPositions[0].y + 2, (game.ScreenPositions[0].y + 2) * 0.1f),
			};
		} else
			changePositions = null;

		// With a second AudioSource the call sound gets its own source; otherwise CheckCallEnemies
		// uses the first.
		if (GetComponents<AudioSource>().Length > 1) {
			audioSourceCallEnemies = GetComponents<AudioSource>()[1];
		}
	}


	// Получаем данные о следующей волне
	private void GenerateWave () {
		game.GenerateWave (game.bossTemplate.EnemyWaves[curWave]);

		curWave++;

		// The index wraps to 1, never 0: with four waves it runs 1, 2, 3, 1.
		if (curWave >= game.bossTemplate.EnemyWaves.Count)
			curWave = 1;		// Первая волна стандартная, последующие уже заданны
	}

	private int lastAction;

	// Попытка атаковать
	private bool CheckAttack () {
		// The cooldown is the inverse of curAttackSpeed, so a speed of 2 allows an attack every
		// 0.5 seconds.
		if (Time.time - lastTimeAttack > 1/curAttackSpeed) {
			animator.SetTrigger ("Attack");
			AudioTools.PlayRandomSound (GetComponent<AudioSource>(), AttackSounds);
			lastTimeAction = lastTimeAttack = Time.time;	// Задержка действий и задержка атаки
			lastAction = 1;
			return true;
		}
		return false;
	}

	// Попытка вызвать врагов
	private bool CheckCallEnemies () {
		// The cooldown is the delay of the wave at curWave.
		if (callEnemies && game.bossTemplate != null &&
		    Time.time - callEnemieslastTime > game.bossTemplate.EnemyWaves[curWave].delay) {
			animator.SetTrigger ("CallEnemies");
			if (audioSourceCallEnemies != null) {
				AudioTools.PlaySound (audioSourceCallEnemies, callEnemiesSound);
			} else {
				AudioTools.PlaySound (GetComponent<AudioSource>(), callEnemiesSound);
			}
			lastTimeAction = callEnemieslastTime = Time.time;		// Задержка действий и вызова врагов
			lastAction = 2;
			return true;
		}
		return false;
	}

	// Попытка сменить позицию
	private bool CheckChangePosition () {
		if (changePosition && Time.time - lastChngePosTime > changePosDelay) {
			// Integer Random.Range excludes 6, so indices run 0 to 5, and the loop redraws until
			// the point differs from the current one; since curPosIndex starts at 0, the first
			// move never targets point 0.
			int rand = UnityEngine.Random.Range (0, 6);
			while (curPosIndex == rand)
				rand = UnityEngine.Random.Range (0, 6);
			curPosIndex = rand;
			if (changeMoveSpeed != 0)
				moveSpeed = changeMoveSpeed;
			Walk (changePositions[curPosIndex]);
			lastTimeAction = lastChngePosTime = Time.time;		// Задержка действий и смены позиции
			lastAction = 0;
			return true;
		}
		return false;
	}

	// Состояние атака
	protected override void StateAttacking() {
		if (animator.GetCurrentAnimatorStateInfo (0).IsName ("GetReadyForAttack"))
			return;
		if (!checkDistance ())
			Walk ();
		if (animator.GetCurrentAnimatorStateInfo(0).IsName ("Idle") && 
		    (Time.time - lastTimeAction) > delayBtwActions) {
			// After a move it tries attack, call, move; after an attack it tries call, move,
			// attack; after a call it tries move, attack, call. lastAction starts at 0, so the
			// first try is an attack.
			if (lastAction == 0) {
				if (!CheckAttack ())
					if (!CheckCallEnemies ())
						CheckChangePosition ();
			} else if (lastAction == 1) {
				if (!CheckCallEnemies ())
					if (!CheckChangePosition ())
						CheckAttack ();
			} else if (lastAction == 2) {
				if (!CheckChangePosition ())
					if (!CheckAttack ())
						CheckCallEnemies ();
			}
		}
	}
}
