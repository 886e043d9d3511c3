using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tags a Text or TextMesh with a translation key and records its original text and font metrics,
/// from which LanguageSet scales.
/// </summary>
public class LanguageKey : MonoBehaviour {
	public string key = string.Empty;
	[HideInInspector]
	public string defaultData = string.Empty;
	[HideInInspector]
	public int defaultFontSize = 30;
	[HideInInspector]
	public float defaultFontLineSpacing = 1;
	private bool recorded = false;

	// LanguageSet also calls this for keys whose objects have not woken yet, so the original text
	// and metrics are recorded once, before any translation.
	public void Awake() {
		if(recorded) return;
		recorded = true;
		if(GetComponent<Text>() != null) {
			Text t = GetComponent<Text>();
			defaultData = t.text;
			defaultFontSize = t.fontSize;
			defaultFontLineSpacing = t.lineSpacing;
		} else if(GetComponent<TextMesh>() != null) {
			TextMesh t = GetComponent<TextMesh>();
			defaultData = t.text;
			defaultFontSize = t.fontSize;
			defaultFontLineSpacing = t.lineSpacing;
		} else {
			Debug.LogError("No Text or TextMesh component on LanguageKey object. Object name:" + name);
		}
	}
}
