using System;
using UnityEngine;

/// <summary>
/// One wave of a template: how many enemies of one type come, with what life, and the pause before
/// the next wave.
/// </summary>
[Serializable]
public class EnemyWave
{
	// Each name is the name of the enemy's prefab in Resources.
	public enum EnemyType
	{
		Bug_101,
		Bug_102,
		Bug_103,
		Bug_201,
		Bug_202,
		Boss_1,
		Boss_Shooting,
		Boss_Worm
	}

	public EnemyType enemyType;

	[HideInInspector]
	public GameObject enemyPrefab;

	public int N;					// Number of enemies; in the data, the count the manager's equation starts from.

	[HideInInspector]
	public float enemyLife;

	public float delay;				// Seconds before the next wave.
}
