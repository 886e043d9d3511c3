using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A stage's waves, for the stages from minStage to maxStage (0: no upper end).
/// </summary>
[Serializable]
public class WaveTemplate
{
	public int minStage;
	public int maxStage;
	public bool boss;				// Boss templates: wave 0 is the boss, the others are the waves it summons.
	public bool endless;

	public List<EnemyWave> EnemyWaves;

	[HideInInspector]
	public int summOfEnemies;
}
