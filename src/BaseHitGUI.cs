/*
 * Flashes a hit overlay by resetting its CanvasGroup alpha to the editor-set value, then fading it
 * linearly to zero each frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class BaseHitGUI : MonoBehaviour {
	float alfa = 0f;
	CanvasGroup canvasGroup = null;
	public float fadeSpeed = 5f;
	float initAlfa = 1f;
	// Use this for initialization
	void Start () {
		canvasGroup = GetComponent<CanvasGroup>();
		initAlfa = canvasGroup.alpha;
		canvasGroup.alpha = alfa;
	}
	
	// Update is called once per frame
	void Update () {
		if (alfa > 0f) {
			// At fadeSpeed 5, a starting alpha of 1 reaches 0 in 0.2 seconds.
			alfa = Mathf.Max(0f, alfa - fadeSpeed * Time.deltaTime);
			canvasGroup.alpha = alfa;
		}
	}
	public void ShowHitGUI (float damage) {
		alfa = initAlfa;
	}
}
