using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the wave templates of every stage and the equations that scale them with the stage.
/// </summary>
public class WaveTemplatesMGR : MonoBehaviour
{
	[HideInInspector]
	public bool endlessMode;

	public int enemyPrice;					// Money for each enemy killed.
	public string levelBonusEq;				// "stage" and "life" (0..1 of the base's life left).
	public string enemyLifeEquation;		// "stage" and "life" (the prefab's life).
	public string bossLifeEquation;			// "stage" and "life" (the boss prefab's life).
	public string enemyNumEquation;			// "stage" and "count" (the wave's count in the data).

	public List<WaveTemplate> templates;

	public List<WaveTemplate> GetTemplatesForStage(int stage, bool boss = false)
	{
		List<WaveTemplate> result = new List<WaveTemplate>();
		foreach (WaveTemplate t in templates)
		{
			if (t.boss == boss && t.endless == endlessMode && stage >= t.minStage && (t.maxStage == 0 || stage <= t.maxStage))
				result.Add(t);
		}
		return result;
	}

	// Sets each wave's prefab, number of enemies and life for the stage, and the template's sum.
	public void CalcTemplateNs(WaveTemplate template, int stage)
	{
		template.summOfEnemies = 0;
		for (int i = 0; i < template.EnemyWaves.Count; i++)
		{
			EnemyWave wave = template.EnemyWaves[i];
			wave.enemyPrefab = Resources.Load<GameObject>(wave.enemyType.ToString());
			// The boss (wave 0 of a boss template) comes alone; the other counts grow with the stage.
			if (template.boss && i == 0)
				wave.N = 1;
			else
				wave.N = Mathf.RoundToInt(EquationParser.parseMathString(enemyNumEquation
					.Replace("stage", stage.ToString())
					.Replace("count", wave.N.ToString())));
			wave.enemyLife = EquationParser.parseMathString(enemyLifeEquation
				.Replace("stage", stage.ToString())
				.Replace("life", wave.enemyPrefab.GetComponent<Enemy>().life.ToString()));
			template.summOfEnemies += wave.N;
		}
	}
}
