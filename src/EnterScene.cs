/*
 * Start sets up purchases, plus the Facebook SDK and ads unless their PlayerPrefs keys exist.
 * LoadScene shows a loading screen and opens MapUpgradeTree.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class EnterScene : MonoBehaviour {

    public Transform loadingScreen;
	
	// Используется для входа 
	public void LoadScene () {
        Transform loading = Instantiate(loadingScreen);
        
        loading.SetParent(transform, false);
		SceneManager.LoadScene("MapUpgradeTree");
	}

	void Start() {
		// init InApp
		MyIAPManager.Initialise();
		// init facebook
		if (!PlayerPrefs.HasKey ("SocialCompleted")) {
			Facebook.Unity.FB.Init ();
		}
		// init Ads
		if (!PlayerPrefs.HasKey ("AdsDisabled")) {
			AdsManager.Initialize ();
		}
	}

	void Update() {
	}
}
