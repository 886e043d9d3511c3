/*
 * Drives one pooled enemy that walks toward the base, attacks it on an animation-timed loop and
 * dies when its life runs out. Unless the game is paused, Update acts on eState each frame, fades
 * the health bar and applies bullet push. It then resets move and attack speed to their base
 * values, so a slowdown from ChangeMoveSpeed or ChangeAttackSpeed lasts one frame unless applied
 * again. Hit, Hit2 and Freeze lower life. Freeze saves the prior state and animator speed, and
 * StateFreeze restores them when time is up. Death either explodes into the pool or plays a dying
 * animation and fades out before returning to the pool.
 */
using UnityEngine;
using System;

public class Enemy : MonoBehaviour {

	/// <summary>
	/// Update has no case for idle or hitting. nothing is set after an explosion death, so no state
	/// work runs while the delayed pool return is pending.
	/// </summary>
	public enum EnemyState
	{
		idle,
		walking,
		hitting,
		attacking,
		dying,
		freeze,
        nothing,
	};

	public EnemyState eState;

	public float moveSpeed = 1f;
	/// <summary>
	/// Per-frame working speed; reset from moveSpeed at the end of every unpaused Update.
	/// </summary>
	protected float curMoveSpeed = 1f;

	protected Vector3 moveTarget;

	public float life = 10f;
	public float curLife = 10f;

	public float attackPower = 3f;
	private float curAttackPower = 3f;

	public float attackRate = 1f;
	protected float curAttackSpeed = 1f;

	protected short attackSubstate;

	private float freezedAtTime = 0f;
	private float freezeTime = 0f;

	/// <summary>
	/// Saved only when entering freeze from another state, so a refreeze keeps the state held
	/// before the first freeze.
	/// </summary>
	private EnemyState stateBeforeFreeze;
	private float animSpeedBeforFreeze = 0f;

	public GameOnLevel game;

	public bool hasGetReadyAnim = false;

	public float pushEffect = 1f;
	public int moneyForKill = 0;

	public Transform freezeExplPrefab;
	public Transform explosionPrefab;
	public Transform explosionPositionT;

	private Vector3 position;
	private Vector3 explosionPosition;

	protected SpriteRenderer spriteRenderer;

	public Transform attackHitEffect;

	public SpriteRenderer lifeBar;
	public SpriteRenderer lifeBarFrontPlane;
	public Transform attackPoint;

	public float attackRange = 0f;

	protected Collider[] Colliders;

	public AudioClip[] AttackSounds;
	public AudioClip[] DieSounds;

	private bool soundPlayedOnFreeze = false;

	protected Animator animator;
	private AudioSource[] AudioSources;

	/// <summary>
	/// Fade colour for the dying sprite; its alpha falls from 1 to 0 in StateDying.
	/// </summary>
	private Color spriteColor = Color.black;
	/// <summary>
	/// Starts transparent. ShowHealthBar sets alpha to 0.7 and UpdateHealthBar lowers it by one per
	/// second, so the bar fades in 0.7 s.
	/// </summary>
	private Color lifeBarColor = new Color (1f, 1f, 1f, 0f);

	/// <summary>
	/// -100 lets the first attack fire at once.
	/// </summary>
	protected float lastTimeAttack = -100f;

	private float freezeDamageMult = 1f;

	/// <summary>
	/// Push distance from the last Hit and how much of it is still to travel; pushSpeed sets the
	/// rate.
	/// </summary>
	private float pushValue = 0f;
	private float pushLeft = 0.0f;
	private float pushSpeed = 0.05f;
		
	protected virtual void Awake()
	{
		spriteRenderer = GetComponentInChildren<SpriteRenderer> ();
		animator = GetComponentInChildren<Animator> ();

		Colliders = GetComponents<Collider> ();
		AudioSources = GetComponents<AudioSource> ();
		lifeBar.color = lifeBarFrontPlane.color = lifeBarColor;

		curMoveSpeed = moveSpeed;
		curLife = life;
		curAttackPower = attackPower;
		curAttackSpeed = attackRate;

		if (explosionPositionT != null)
			explosionPosition = explosionPositionT.transform.position;
		else explosionPosition = transform.position;

		game = GameObject.Find ("GameOnLevel").GetComponent<GameOnLevel> ();

		// A nonzero attackRange shifts the attack point along local x by |ScreenPositions[3].x −
		// basePosition| minus attackRange, which changes the walk target computed next.
		if(attackRange != 0)
			attackPoint.localPosition -= new Vector3(Mathf.Abs(game.ScreenPositions[3].x - game.basePosition) - attackRange, 0f, 0f);

		position = transform.position;
		// The target x is chosen so attackPoint, not the pivot, lands on basePosition. With the
		// base at 0, the pivot at 5 and the attack point at 4, the enemy stops at x = 1.
		Walk (new Vector3 (game.basePosition + (transform.position.x - attackPoint.position.x), transform.position.y, transform.position.z));
		// A random start phase keeps a group of enemies from walking in step.
		animator.Play ("Walk", 0, UnityEngine.Random.Range(0f, 1f));
	}


	/// <summary>
	/// Resets the enemy for reuse from the pool. It relies on game and Colliders from Awake, which
	/// runs before the first OnEnable.
	/// </summary>
	protected virtual void OnEnable()
	{
		spriteColor = Color.black;
		foreach(Collider col in Colliders)
			col.enabled = true;

		curMoveSpeed = moveSpeed;
		curLife = life;
		curAttackPower = attackPower;
		curAttackSpeed = attackRate;
		freezeDamageMult = 1f;

		position = transform.position;
		Walk (new Vector3 (game.basePosition + (transform.position.x - attackPoint.position.x), transform.position.y, transform.position.z));

		animator.speed = 1f;
		animator.Play ("Walk", 0, UnityEngine.Random.Range(0f, 1f));
	}

	void OnDisable()
	{
		spriteRenderer.color = Color.black;
	}

	// Update is called once per frame
	protected virtual void Update ()
	{
		// A paused game skips everything, including the speed reset below.
		if (game.gamePaused)
			return;

		switch(eState)
		{
		case EnemyState.walking:
			StateWalking ();
			break;
		case EnemyState.attacking:
			StateAttacking();
			break;
		case EnemyState.dying:
			StateDying ();
			break;
		case EnemyState.freeze:
			StateFreeze ();
			break;
        case EnemyState.nothing:
            break;
		}

		UpdateHealthBar ();
		UpdateBulletPushing ();

		curMoveSpeed = moveSpeed;
		curAttackSpeed = attackRate;
	}


	protected void Walk(Vector3 target)
	{
		moveTarget = target;
		Walk ();
	}

	protected virtual void Walk()
	{
		animator.SetInteger ("state", 0);
		eState = EnemyState.walking;
	}



	protected bool checkDistance()
	{
		// True while the enemy is no more than 0.3 right of its target. A push past that makes
		// StateAttacking walk back.
		if(transform.position.x <= moveTarget.x + 0.3f)
			return true;

		return false;
	}

	protected virtual void StateWalking()
	{
		position = transform.position;
		// Moves at most curMoveSpeed × deltaTime toward the target, then snaps to it and attacks
		// once within 0.01.
		position = Vector3.MoveTowards(position, moveTarget, curMoveSpeed * Time.deltaTime);

		if (Vector3.Magnitude(moveTarget - position) < 0.01f)
		{
			position = moveTarget;
			Attack ();
		}

		transform.position = position;
	}

	private void UpdateBulletPushing()
	{
		// && binds tighter than ||, so push acts only while walking or attacking. A frozen or
		// dying enemy keeps its remaining pushLeft.
		if (pushLeft <= 0.0f || eState != EnemyState.walking && eState != EnemyState.attacking)
			return;

		position = transform.position;
		// Moves 20 × pushValue units/s away from the base until pushLeft runs out; a push of 0.5
		// travels about 0.5.
		position.x += Time.deltaTime / pushSpeed * pushValue;
		pushLeft -= Time.deltaTime / pushSpeed * pushValue;
		transform.position = position;
	}


	public void Hit(float damage, float push = 0)
	{
		if (eState != EnemyState.freeze)
		{
			// A frozen enemy takes no new push. Otherwise a hit replaces any remaining push
			// instead of adding to it.
			pushValue = pushLeft = push * pushEffect;
		}
		
		Hit2 (damage);
		
		AudioTools.PlayRandomSound (game.audioSourceBugHit, game.enemyHitSounds, true);
	}

	public void Hit2(float damage)
	{
		// While frozen, damage is scaled by the freeze multiplier; it resets to 1 on thaw and on reuse.
		curLife -= damage * freezeDamageMult;
		
		if (curLife <= 0)
			Die ();

		ShowHealthBar ();
	}

	/// <summary>
	/// State 2 plays a get-ready animation first, and StateAttacking waits while it runs.
	/// </summary>
	protected virtual void Attack()
	{
		eState = EnemyState.attacking;
		if (hasGetReadyAnim)
			animator.SetInteger ("state", 2);
		else animator.SetInteger ("state", 1);
	}

	protected virtual void StateAttacking()
	{

		if (animator.GetCurrentAnimatorStateInfo (0).IsName ("GetReadyForAttack"))
			return;

		if(animator.GetCurrentAnimatorStateInfo (0).IsName ("Idle"))
		{
			// The attack interval is 1 / curAttackSpeed seconds; at attackRate 2 the trigger fires
			// at most every 0.5 s.
			if(Time.time - lastTimeAttack > 1f/curAttackSpeed)
			{
				animator.SetTrigger ("Attack");

				AudioTools.PlayRandomSound(GetComponent<AudioSource>(), AttackSounds, false);

				lastTimeAttack = Time.time;
			}

			// If a push has moved the enemy off its target, it returns to walking.
			if(!checkDistance())
			{
				Walk ();
			}
		}	
	}

	/// <summary>
	/// Deals curAttackPower to the base and spawns the hit effect at attackPoint from the pool.
	/// </summary>
	protected virtual void HitBase()
	{
		game.HitBase (curAttackPower);

		if (attackHitEffect != null)
			ObjectPool.InstantiateObjectInPool(attackHitEffect.gameObject, attackPoint.position, Quaternion.identity);
	}

	protected virtual void Die()
	{
		game.KilledEnemy (this);
		pushValue = 0.0f;

		// A frozen enemy with a freeze-explosion prefab shatters and returns to the pool at once.
		// Without one it is unfrozen visually and falls through to a normal death.
		if (this.eState == EnemyState.freeze)
		{
			if(freezeExplPrefab != null)
			{
				if (explosionPositionT != null)
					explosionPosition = explosionPositionT.transform.position;
				else explosionPosition = transform.position + new Vector3 (0f, 1.5f, 0f);

				ObjectPool.InstantiateObjectInPool (freezeExplPrefab.gameObject, 
				                                    explosionPosition, 
				                                    Quaternion.identity);

				ObjectPool.DestroyObjectInPool (gameObject);

				return;
			}
            
            animator.speed = animSpeedBeforFreeze;
            spriteRenderer.color = Color.black;
				
		}


		// Colliders are turned off so the body takes no more hits; OnEnable turns them back on.
		foreach(Collider col in Colliders)
			col.enabled = false;

        // The integer Range(0, 2) gives 0 or 1, so about half of deaths explode when
        // explosionPrefab is set.
        int deathVariant = UnityEngine.Random.Range(0, 2);

        if (deathVariant == 1 && explosionPrefab != null)
        {
            if (explosionPositionT != null)
                explosionPosition = explosionPositionT.transform.position;
            else explosionPosition = transform.position + new Vector3(0f, 0.8f, 0f);

            ObjectPool.InstantiateObjectInPool(explosionPrefab.gameObject,
                                                explosionPosition,
                                                Quaternion.identity);

            // The pool return waits 0.1 s, and state nothing keeps Update from acting in the
            // meantime.
            Invoke("DestroyThisEnemy", 0.1f);
            eState = EnemyState.nothing;
        }
        else
        {
            animator.SetTrigger("Die");
            eState = EnemyState.dying;

            AudioTools.PlayRandomSound(GetComponent<AudioSource>(), DieSounds, true);
        }
	}

    protected void DestroyThisEnemy()
    {
        ObjectPool.DestroyObjectInPool(gameObject);
    }

	private void StateDying()
	{
		// Waits for the Dead animation, then fades alpha over one second before returning to the
		// pool.
		if(animator.GetCurrentAnimatorStateInfo (0).IsName ("Dead"))
		{
			spriteColor.a -= 1f * Time.deltaTime;
			spriteRenderer.color = spriteColor;

			if(spriteColor.a <= 0f)
			{
                DestroyThisEnemy();
			}
		}
	}

	public virtual void Freeze(float damge, float freezeDamgeMult, float freezeTime)
	{
		// Freeze damage is not scaled by freezeDamageMult. A kill here is handled when the freeze
		// ends, in StateFreeze.
		curLife -= damge;
		ShowHealthBar ();

		if(eState != EnemyState.freeze)
		{
			stateBeforeFreeze = eState;
			animSpeedBeforFreeze = this.animator.speed;
		}

		eState = EnemyState.freeze;

		// Each Freeze restarts the timer with the new length and multiplier.
		freezedAtTime = Time.time;

		this.freezeTime = freezeTime;
		this.freezeDamageMult = freezeDamgeMult;

		this.spriteRenderer.color = Color.blue;
		animator.speed = 0f;

		foreach(AudioSource source in AudioSources)
			source.Pause ();
	}

	private void StateFreeze()
	{
		if(Time.time - freezedAtTime < freezeTime)
			return;

		// Unfreezes only if still alive. Otherwise Die runs with eState still freeze, taking the
		// shatter path.
		if(curLife > 0f)
		{
			freezeDamageMult = 1f;
			eState = stateBeforeFreeze;			
			animator.speed = animSpeedBeforFreeze;
			spriteRenderer.color = Color.black;

			foreach(AudioSource source in AudioSources)
				source.UnPause ();
		}
		else 
			Die ();
	}


	private void ShowHealthBar()
	{
		// Scale x is the life fraction, floored at 0: 3 of 10 life gives 0.3.
		lifeBarFrontPlane.transform.localScale = new Vector3 (Mathf.Max(0f, curLife / life), lifeBarFrontPlane.transform.localScale.y, lifeBarFrontPlane.transform.localScale.z);
		lifeBarColor.a = 0.7f;
		lifeBar.color = lifeBarFrontPlane.color = lifeBarColor;
	}

	private void UpdateHealthBar()
	{
		if(lifeBarColor.a > 0f)
		{
			lifeBarColor.a -= Time.deltaTime;
			lifeBar.color = lifeBarFrontPlane.color = lifeBarColor;
		}
	}

	public virtual void ChangeMoveSpeed(float speedMult)
	{
		// Calls in one frame stack: 0.5 twice gives a quarter of the base speed until the reset in
		// Update.
		curMoveSpeed *= speedMult;
	}

	public void ChangeAttackSpeed(float speedMult)
	{
		curAttackSpeed *= speedMult;
	}
}
