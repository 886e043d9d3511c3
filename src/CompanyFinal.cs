/*
 * Runs the end-of-campaign screen: it applies the sound setting, hides the final window, and lets
 * a click after four seconds, or Escape, skip the text animation. Continue starts endless stage 1
 * and loads the upgrade map.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class CompanyFinal : MonoBehaviour 
{
	public GameObject gui_LoadingScreen;
	public GUI_Animator gui_FinWindow;

	private int numOfClicks;

	void Start()
	{
		AudioListener.volume = Player.curPlayerInstance.muteSound ? 0 : 1;

		gui_FinWindow.gameObject.SetActive (false);

		LanguageSet languageSet = LanguageSet.instance;
	}

	void Update()
	{
		// && binds tighter than ||, so Escape works at any time while clicks need four seconds.
		if(Time.timeSinceLevelLoad > 4f && Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Escape))
		{
			// A first press before the 0.47 mark only jumps the animation there. A later press, or
			// a first press past that mark, jumps to the end, plays the sound and opens the
			// window.
			if(numOfClicks == 0)
			{
				if(GetComponent<Animator> ().GetCurrentAnimatorStateInfo(0).normalizedTime < 0.47f)
				{
					GetComponent<Animator> ().Play ("FinalTextAnimation", 0, 0.47f);
					numOfClicks++;
					return;
				}
			}

			GetComponent<Animator>().Play("FinalTextAnimation", 0, 1f);
			GetComponent<AudioSource>().Play();

			gui_FinWindow.Show();
		}

	}

	public void ShowFinWindow()
	{
		gui_FinWindow.Show();

	}

	public void OnContinuePressed()
	{
		// Audio is silenced before the loading screen appears and the scene changes.
		AudioListener.volume = 0f;
		GetComponent<AudioSource>().mute = true;
		
		GameObject loadScreen = Instantiate(gui_LoadingScreen);
		loadScreen.transform.SetParent(transform.parent, false);

		Player.curPlayerInstance.SetEndlessStage (1);

		SceneManager.LoadScene ("MapUpgradeTree");
	}
}
