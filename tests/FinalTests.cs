// The final scene, endless mode and the small scene scripts.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

public class FinalTests
{
	/// <summary>
	/// normalizedTime is the fraction of layer 0's current state played so far (0 at its start, 1
	/// at its end), so a skip can be checked as a point in the final animation.
	/// </summary>
	static float AnimationTime() { return Object.FindObjectOfType<CompanyFinal>().GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime; }

	[Fact]
	public void FinalSkipsToTheWindowAndContinuesInEndlessMode()
	{
		// Stage 200 won (see BattleTests): the campaign is over.
		new Play();
		Play.Player.SetCompanyStage(201);
		// keep: true keeps the stage saved by the first Play, and setup sets the menu flags before
		// the boot, so the scene starts as after a finished campaign.
		Play play = new Play("Final", keep: true, setup: () => MainMenu.companyFin = MainMenu.gameStarted = true);
		Assert.DoesNotContain("btn_FinContinue", play.Show());

		// The first key jumps the animation to about 0.47 of its length without the window; only a
		// second key brings up the continue button.
		play.Do("key");
		Assert.Equal(0.47f, AnimationTime(), 2);
		Assert.DoesNotContain("btn_FinContinue", play.Show());
		play.Do("key");
		Assert.Contains("btn_FinContinue", play.Show());
		Assert.True(Object.FindObjectOfType<CompanyFinal>().GetComponent<AudioSource>().isPlaying);

		play.Do("click btn_FinContinue");
		Assert.Equal("MapUpgradeTree", Engine.activeScene);
		// Continuing starts endless mode at stage 1 on the map scene.
		Assert.Equal(1, Play.Player.endlessStage);
		Assert.True(Play.Player.endlessMode);
		string shown = play.Show();
		Assert.Contains("btn_Upgrades", shown);
		Assert.Contains("txt_endlessMode: Endless mode", shown);
	}

	[Fact]
	public void ClicksCountOnlyAfterFourSeconds()
	{
		Play play = new Play("Final");
		// A tap at 1 s leaves the animation where it was playing (0.02 to 0.1); the same tap after
		// 4 s in all jumps it to 0.47.
		play.Do("wait 1", "tap");
		Assert.InRange(AnimationTime(), 0.02f, 0.1f);
		play.Do("wait 3", "tap");
		Assert.Equal(0.47f, AnimationTime(), 2);

		// Left alone, the animation shows the window at its end.
		play = new Play("Final");
		// The window is absent at 29 s and present by 30.1 s, so the animation ends between the
		// two.
		play.Do("wait 29");
		Assert.DoesNotContain("btn_FinContinue", play.Show());
		play.Do("wait 1.1");
		Assert.Contains("btn_FinContinue", play.Show());
	}

	[Fact]
	public void EndlessModeHasItsLabelsPricesTemplatesAndStages()
	{
		Play play = new Play();
		Play.Player.SetCompanyStage(201);
		Play.Player.SetEndlessStage(5);
		play.ToButtons().Do("click btn_Upgrades", "click tn_Damage");
		string shown = play.Show();
		Assert.Contains("txt_endlessMode: Endless mode", shown);
		Assert.Contains("txt_CurLevel: 5", shown);
		Assert.Contains("txt_UpgradePrice: $150", shown);

		play.Do("click btn_ToBattle", "wait 2.1");
		Assert.Contains("txt_Day: DAY-5", play.Show());
		Assert.Contains("txt_Wave: WAVE:1/5", play.Show());
		// Clearing the waves moves the endless stage from 5 to 6 and leaves the company stage at
		// 201.
		KillWaves(play);
		Assert.Contains("txt_EndlessMode: Endless mode", play.Show());
		Assert.Equal(6, Play.Player.endlessStage);
		Assert.Equal(201, Play.Player.companyStage);
	}

	[Fact]
	public void SmallSceneScriptsRun()
	{
		// The final scene: the FPS counter and the framed sprite's border pieces.
		Play play = new Play("Final");
		play.Do("wait 1");
		// The FPS counter's number is the first line after "Main Camera: "; it must lie within a
		// few frames of 60.
		Assert.InRange(int.Parse(play.Show().Split("Main Camera: ")[1].Split('\n')[0]), 56, 64);
		Transform frame = GameObject.Find("Frame").transform;
		Assert.Equal(new Vector3(0.25f, 1 / 3f, 1), frame.Find("center").localScale);

		// The battle: the camera fits the field, gizmos turn, effects and bugs go back to the
		// pool with their colours.
		play = Battle();
		play.Do("wait 7");
		Assert.Equal(18.5f / 3.3f, Camera.main.orthographicSize, 3);
		// Half the view's width is the orthographic size times 1280/720, about 5.606 × 1.778 ≈
		// 9.97, so the left edge at -9.25 puts the camera at x ≈ 0.72.
		Assert.Equal(-9.25f, Camera.main.transform.position.x - Camera.main.orthographicSize * 1280 / 720f, 3);
		play.Do("down Button_swExplosion", "wait 0.5");
		Assert.NotEqual(Quaternion.identity, Game.SpecWeapons[0].gizmo.transform.rotation);
		play.Do("up Button_swExplosion");

		Enemy bug = Game.Enemies.First.Value;
		bug.Freeze(0, 1, 10);
		bug.Hit(1000);
		// Killing a frozen bug takes an active BugExplosionFreeze from the pool; after 0.6 s it is
		// inactive again.
		GameObject shatter = Engine.SceneObjects().First(g => g.name == "BugExplosionFreeze" && g.activeSelf);
		Assert.Equal(Color.white, bug.GetComponent<SpriteRenderer>().color);
		play.Do("wait 0.6");
		Assert.False(shatter.activeSelf);

		// The map: the description's scroll goes back to the top 0.4 s after it is shown.
		play = new Play().ToButtons();
		play.Do("click btn_Upgrades");
		ScrollRect description = Play.Find<ScrollRect>("Description_ScrollView");
		description.verticalNormalizedPosition = 0;
		// At 0.3 s the scroll is still at the bottom (0) and at 0.5 s it is at the top (1), which
		// brackets the 0.4 s reset.
		play.Do("click btn_Back", "click btn_Upgrades", "wait 0.3");
		Assert.Equal(0, description.verticalNormalizedPosition);
		play.Do("wait 0.2");
		Assert.Equal(1, description.verticalNormalizedPosition);
	}
}
