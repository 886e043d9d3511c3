/*
 * An enemy that blows itself up at its target: it spawns an explosion, damages the base, counts
 * itself as killed and hides. It then waits out the smoke trail's particle lifetime before
 * DestroyThisEnemy, so the trail fades instead of vanishing.
 */
using UnityEngine;

public class Enemy_Kamikadze : Enemy
{
	public Transform HitExplosionPrefab;

	public ParticleSystem smokeTrail;

	protected override void Awake()
	{
		base.Awake();
	}

	// Нанесение урона базе
	protected override void Attack()
	{
		ObjectPool.InstantiateObjectInPool(HitExplosionPrefab.gameObject, attackPoint.position, Quaternion.identity);
		// Наносим урон
		HitBase();
		// Перестаём отображать трейл
		smokeTrail.Stop();
		// Отключаем коллайдеры
		foreach (Collider collider in Colliders)
		{
			collider.enabled = false;
		}
		// Убиваем по системе подсчёта врагов
		game.KilledEnemy(this);
		// Делаем неактивным (деактивацию оставляем для очереди)
		eState = EnemyState.nothing;
		// Делаем невидимым
		spriteRenderer.enabled = false;
		Invoke("DestroyThisEnemy", smokeTrail.startLifetime);
	}

	protected override void Die()
	{
		smokeTrail.GetComponent<ParticleSystem>().Stop();
		base.Die();
		// Only an enemy already in the nothing state takes the hide-and-delay path, which replaces
		// any pending destroy call.
		if (eState != EnemyState.nothing)
		{
			return;
		}
		CancelInvoke();
		spriteRenderer.enabled = false;
		lifeBar.gameObject.SetActive(false);
		Invoke("DestroyThisEnemy", smokeTrail.startLifetime);
	}

	public override void Freeze(float damge, float freezeDamgeMult, float freezeTime)
	{
		base.Freeze(damge, freezeDamgeMult, freezeTime);
		smokeTrail.Stop();
	}

	/// <summary>
	/// Visibility, the life bar and the walking state are restored before base.OnEnable, undoing
	/// what Attack and Die turned off.
	/// </summary>
	protected override void OnEnable()
	{
		eState = EnemyState.walking;
		spriteRenderer.enabled = true;
		lifeBar.gameObject.SetActive(true);
		base.OnEnable();
	}
}
