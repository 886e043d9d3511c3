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

	void Awake() {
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
