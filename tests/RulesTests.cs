// The rules the game rests on: wave templates, equations, the player's properties and saving, the
// object pool and the translations.
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Exercises the game's rule objects directly, without playing a battle. Each test first builds a
/// fresh Play, which provides Play.Player, then calls WaveTemplatesMGR, EquationParser, Player,
/// PlayerProperty, ObjectPool or LanguageSet and checks the numbers and strings they return. The
/// save and language tests make a second Play with keep: true, which rebuilds the game from what
/// was written to PlayerPrefs, so values set before it must come back unchanged. Worked figures in
/// the assertions, such as stage divided by 25 or 15, show the formulas the code under test must
/// follow.
/// </summary>
public class RulesTests
{
	/// <summary>
	/// Instantiates a copy of the resource so that setting endlessMode changes only that copy and
	/// not the loaded asset that other tests also use.
	/// </summary>
	static WaveTemplatesMGR Waves(bool endless = false)
	{
		WaveTemplatesMGR mgr = Object.Instantiate(Resources.Load<WaveTemplatesMGR>("WaveTemplatesMGR"));
		mgr.endlessMode = endless;
		return mgr;
	}

	[Fact]
	public void WaveTemplatesAreChosenByStageBossAndMode()
	{
		new Play();
		WaveTemplatesMGR mgr = Waves();
		// Stage 3 has one template and stage 25 has two, and every stage up to 200 has at least
		// one. Every tenth stage asked for as a boss gives a single template with at least two
		// waves.
		Assert.Single(mgr.GetTemplatesForStage(3));
		Assert.Equal(2, mgr.GetTemplatesForStage(25).Count);
		Assert.All(Enumerable.Range(1, 200), s => Assert.NotEmpty(mgr.GetTemplatesForStage(s)));
		Assert.All(Enumerable.Range(1, 20), i => Assert.True(mgr.GetTemplatesForStage(i * 10, true).Single().EnemyWaves.Count >= 2));
		Assert.Equal(EnemyWave.EnemyType.Boss_Shooting, mgr.GetTemplatesForStage(70, true)[0].EnemyWaves[0].enemyType);
		Assert.All(mgr.GetTemplatesForStage(5).Concat(mgr.GetTemplatesForStage(10, true)), t => Assert.False(t.endless));

		// In endless mode, ordinary stages, including a stage as high as 990, give a single
		// endless template, and a boss lookup still gives a boss template.
		WaveTemplatesMGR endless = Waves(true);
		Assert.True(endless.GetTemplatesForStage(1).Single().endless);
		Assert.True(endless.GetTemplatesForStage(990).Single().endless);
		Assert.True(endless.GetTemplatesForStage(20, true).Single().boss);
	}

	[Fact]
	public void TemplateNumbersLivesAndSumFollowTheStage()
	{
		new Play();
		WaveTemplatesMGR mgr = Waves();
		WaveTemplate t = mgr.GetTemplatesForStage(100)[0];
		// The counts are copied first because CalcTemplateNs overwrites each wave's N in place.
		int[] counts = t.EnemyWaves.Select(w => w.N).ToArray();
		mgr.CalcTemplateNs(t, 100);
		for (int i = 0; i < counts.Length; i++)
		{
			// N is the base count plus stage/25, capped at 30 and rounded; at stage 100 a base of
			// 3 becomes 3 + 4 = 7. Life scales by 1 + stage/15, which is about 7.667 times the
			// prefab's life at stage 100.
			Assert.Equal(Mathf.RoundToInt(Mathf.Min(30, counts[i] + 100 / 25f)), t.EnemyWaves[i].N);
			Assert.Equal(t.EnemyWaves[i].enemyType.ToString(), t.EnemyWaves[i].enemyPrefab.name);
			Assert.Equal(t.EnemyWaves[i].enemyPrefab.GetComponent<Enemy>().life * (1 + 100 / 15f), t.EnemyWaves[i].enemyLife, 3);
		}
		// summOfEnemies must match the recalculated counts, not the template's original ones.
		Assert.Equal(t.EnemyWaves.Sum(w => w.N), t.summOfEnemies);

		WaveTemplate boss = mgr.GetTemplatesForStage(200, true)[0];
		mgr.CalcTemplateNs(boss, 200);
		// The boss wave keeps N = 1. Its second wave goes from 3 to 3 + 200/25 = 11, which is
		// still under the cap of 30.
		Assert.Equal(1, boss.EnemyWaves[0].N);
		Assert.Equal(Mathf.RoundToInt(Mathf.Min(30, 3 + 8)), boss.EnemyWaves[1].N);
	}

	[Fact]
	public void EquationsComputeOperatorsAndFunctions()
	{
		// Multiplication binds tighter, so the result is 14, not 20. Division returns a float, so
		// 10/4 gives 2.5.
		Assert.Equal(14, EquationParser.parseMathString("2+3*4"));
		Assert.Equal(2.5f, EquationParser.parseMathString("10/4"));
		Assert.Equal(1, EquationParser.parseMathString("7%3"));
		Assert.Equal(-1, EquationParser.parseMathString("2-3"));
		Assert.Equal(6, EquationParser.parseMathString("Max(2,5)+Min(3,1)"));
		Assert.Equal(4, EquationParser.parseMathString("Max(Min(4,9),2)"));
		float r = EquationParser.parseMathString("Random(2,3)");
		Assert.InRange(r, 2, 3);
		// A malformed expression gives 0 instead of throwing.
		Assert.Equal(0, EquationParser.parseMathString("2+*3"));
		// Inside Play.OnCommaDecimals, 1/2 must still count as 0.5, so Min(30, 1.5) * 2 gives 3.
		Play.OnCommaDecimals(() => Assert.Equal(3, EquationParser.parseMathString("Min(30,1+1/2)*2")));
	}

	[Fact]
	public void PropertiesUnlockOnTheLevelsTheyNeed()
	{
		new Play();
		Player p = Play.Player;
		// Fatal starts locked and opens once Damage reaches level 3. LaserT needs both Life and
		// Damage at level 2, so lowering Damage to 1 locks it again.
		PlayerProperty fatal = p.GetPropByName("Fatal"), towers = p.GetPropByName("LaserT");
		Assert.True(p.isPropLocked(fatal));
		p.SetPropLevel(p.GetPropByName("Damage"), 3);
		Assert.False(p.isPropLocked(fatal));
		Assert.False(p.isPropLocked(p.GetPropByName("Damage")));

		p.SetPropLevel(p.GetPropByName("Life"), 2);
		Assert.False(p.isPropLocked(towers));
		p.SetPropLevel(p.GetPropByName("Damage"), 1);
		Assert.True(p.isPropLocked(towers));
		// The lock map lists each required property in order, with the level it needs stored as a
		// string.
		Assert.Equal(new[] { "Life", "Damage" }, p.getLockPropsMap(towers).Keys);
		Assert.Equal("2", p.getLockPropsMap(towers)["Damage"]);
	}

	[Fact]
	public void PlayerIsSavedAndLoadedThroughPlayerPrefs()
	{
		new Play();
		Play.Player.SetMoney(1234);
		Play.Player.SetCompanyStage(57);
		// Asking for level 99 stores the property's maxLevel instead, which the load check below
		// confirms.
		Play.Player.SetPropLevel(Play.Player.GetPropByName("Damage"), 99);
		Play.Player.MuteMusic(true);
		Play.Player.SetQuality(2);

		new Play(keep: true);
		Player p = Play.Player;
		Assert.Equal(1234, p.money);
		Assert.Equal(57, p.stage);
		Assert.Equal(p.GetPropByName("Damage").maxLevel, p.GetPropByName("Damage").level);
		Assert.True(p.muteMusic);
		Assert.Equal(2, p.quality);
	}

	[Fact]
	public void PropertyValuesAndPricesFollowTheLevelAndMode()
	{
		new Play();
		PlayerProperty freeze = Play.Player.GetPropByName("Freeze");
		// At level 0 GetValues gives zeros, and GetValues(true) gives 10, 3, 1.5.
		Assert.Equal(new float[] { 0, 0, 0 }, freeze.GetValues());
		Assert.Equal(new[] { 10f, 3f, 1.5f }, freeze.GetValues(true));
		freeze.level = 3;
		// The values are rounded to three places so that float error in 1.7 does not break the
		// comparison.
		Assert.Equal(new[] { 20f, 4f, 1.7f }, freeze.GetValues().Select(v => (float)System.Math.Round(v, 3)));
		// The price is 150 plus 150 per level, so level 3 costs 600. From stage 201 the game is in
		// endless mode and each level adds 300 instead, so the price becomes 1050.
		Assert.Equal(150 + 3 * 150, freeze.CurPrice);

		Play.Player.SetCompanyStage(201);
		Assert.True(Play.Player.endlessMode);
		Assert.Equal(150 + 3 * 300, freeze.CurPrice);
	}

	[Fact]
	public void PoolReusesInactiveObjectsAndGrowsWhenNoneIsFree()
	{
		new Play();
		new GameObject("ObjectPool", typeof(ObjectPool));
		// If the Sparkles resource is missing, an empty prefab with the same name is used, so the
		// name counts below still work.
		GameObject prefab = Resources.Load<GameObject>("Sparkles") ?? Engine.Prefab(() => new GameObject("Sparkles"));
		// A capacity of 2 creates both instances up front, and the first two requests each get a
		// separate, active one.
		ObjectPool.SetObjectCapacity(prefab, 2);
		GameObject a = ObjectPool.InstantiateObjectInPool(prefab, new Vector3(1, 2, 0), Quaternion.identity);
		GameObject b = ObjectPool.InstantiateObjectInPool(prefab, Vector3.zero, Quaternion.identity);
		Assert.NotSame(a, b);
		Assert.True(a.activeSelf && b.activeSelf);
		Assert.Equal(new Vector3(1, 2, 0), a.transform.position);
		Assert.Equal(2, Engine.SceneObjects().Count(g => g.name == "Sparkles"));

		// Returning an object deactivates it and parks it at x = 150; the next request gets that
		// same object back. A request made while none is free adds a third instance.
		ObjectPool.DestroyObjectInPool(a);
		Assert.False(a.activeSelf);
		Assert.Equal(150, a.transform.position.x);
		Assert.Same(a, ObjectPool.InstantiateObjectInPool(prefab, Vector3.zero, Quaternion.identity));
		GameObject c = ObjectPool.InstantiateObjectInPool(prefab, Vector3.zero, Quaternion.identity);
		Assert.Equal(3, Engine.SceneObjects().Count(g => g.name == "Sparkles"));
		Assert.True(c.activeSelf);
	}

	[Fact]
	public void TranslationsFallBackToEnglishAndToTheDefault()
	{
		new Play();
		// An unknown language saved in PlayerPrefs falls back to English when the game reloads.
		PlayerPrefs.SetString("Language", "Klingon");
		new Play(keep: true);
		LanguageSet language = LanguageSet.instance;
		Assert.Equal("English", language.currentLanguage);
		Assert.Equal("DAY", language.GetUIData("day", "x"));
		// An unknown id returns the given default.
		Assert.Equal("x", language.GetUIData("no such id", "x"));
		// Setting an unknown language keeps English. Setting Russian switches the strings and
		// saves the choice to PlayerPrefs.
		language.SetLanguage("Klingon");
		Assert.Equal("English", language.currentLanguage);
		language.SetLanguage("Russian");
		Assert.Equal("ДЕНЬ", language.GetUIData("day"));
		Assert.Equal("Russian", PlayerPrefs.GetString("Language"));

		GameObject label = new GameObject("label", typeof(UnityEngine.UI.Text));
		// When the language changes, a LanguageKey whose key has no entry shows that key wrapped
		// in ampersands.
		label.AddComponent<LanguageKey>().key = "no such key";
		language.SetLanguage("English");
		Assert.Equal("&no such key&", label.GetComponent<UnityEngine.UI.Text>().text);
	}
}
