using System;
using UnityEngine;

/// <summary>
/// Prefabs of the battle's pooled objects; GameOnLevel sizes a pool for each.
/// </summary>
[Serializable]
public struct ObjectsToPoolStruct
{
	public GameObject Bullet;
	public GameObject FatalShot;
	public GameObject BugExplosion;
	public GameObject BugExplosionFreeze;
	public GameObject ShootingBall_1;
	public GameObject ShootingBall_2;
	public GameObject Sparkles;
	public GameObject KamikadzeExplosion;
}
