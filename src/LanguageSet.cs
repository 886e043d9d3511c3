/*
 * Keeps one persistent localization object that reads the language list and string table from an
 * XML resource. It picks the current language, then writes translated text and scaled font metrics
 * into the Text or TextMesh of every LanguageKey. Awake loads the XML and fills curData for that
 * language. Start, each level load and SetLanguage push the data to the UI, and GetUIData serves
 * lookups from code.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Xml;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class LanguageSet : MonoBehaviour {
	const string defaultLanguage = "English";
	private static LanguageSet _instance;
	public TextAsset languages;
	public string currentLanguage;
	public List<string> AvailableLanguages;
	public Dictionary<string, Language> Languages;
	private XmlDocument doc;
	private Dictionary <string, string>curData;

	/// <summary>
	/// Returns the kept instance, or else one found in the scene, or else a new GameObject carrying
	/// the component.
	/// </summary>
	public static LanguageSet instance {
		get {
			if(_instance != null) return _instance;
			_instance = FindObjectOfType<LanguageSet>();
			if(_instance != null) return _instance;
			_instance = new GameObject("LanguageSet", typeof(LanguageSet)).GetComponent<LanguageSet>();
			return _instance;
		}
	}

	void Awake() {
		// A scene's own copy, loaded again, gives way to the kept instance.
		if(_instance != null && _instance != this) {
			DestroyImmediate(gameObject);
			return;
		}
		_instance = this;
		DontDestroyOnLoad(gameObject);
		doc = new XmlDocument();
		doc.LoadXml(Resources.Load<TextAsset>("Languages").text);
		AvailableLanguages = new List<string>();
		Languages = new Dictionary<string, Language>();
		// Each language element with an id becomes available; both scales are parsed with the
		// invariant culture, so "1.2" reads the same under any locale, and a duplicate id makes
		// Dictionary.Add throw.
		foreach(XmlNode n in doc.SelectNodes("/ABD_Data/Languages/*")) {
			if(n.Attributes["id"] != null) {
				AvailableLanguages.Add(n.Attributes["id"].Value);
				float fs = 1;
				float ls = 1;
				if(n.Attributes["fontscale"] != null) {
					fs = float.Parse(n.Attributes["fontscale"].Value, System.Globalization.CultureInfo.InvariantCulture);
				}
				if(n.Attributes["fontLineSpacingScale"] != null) {
					ls = float.Parse(n.Attributes["fontLineSpacingScale"].Value, System.Globalization.CultureInfo.InvariantCulture);
				}
				Languages.Add(n.Attributes["id"].Value, new Language(n.Attributes["id"].Value, fs, ls));
			}
		}
		// A saved choice wins; otherwise the system language name is tried, for example
		// SystemLanguage.French gives "French"; any unknown name falls back to English, which must
		// be listed, since UpdateAllUI reads Languages["English"] for missing keys.
		if(PlayerPrefs.HasKey("Language")) {
			currentLanguage = PlayerPrefs.GetString("Language", defaultLanguage);
			if(!AvailableLanguages.Contains(currentLanguage))
				currentLanguage = defaultLanguage;
		} else {
			currentLanguage = Application.systemLanguage.ToString();
			if(!AvailableLanguages.Contains(currentLanguage))
				currentLanguage = defaultLanguage;
		}
		curData = new Dictionary<string, string>();
		ParseData();
	}

	void Start() {
		UpdateAllUI();
	}

	void OnLevelWasLoaded(int level) {
		UpdateAllUI();
	}

	private void ParseData() {
		curData.Clear();
		// Each data element with an id takes the text of its child named after the current
		// language, or the id itself if there is none; duplicate ids make Add throw.
		foreach(XmlNode n in doc.SelectNodes("/ABD_Data/Data/*")) {
			if(n.Attributes["id"] != null) {
				if(n.SelectSingleNode(currentLanguage) != null) {
					curData.Add (n.Attributes["id"].Value, n.SelectSingleNode(currentLanguage).InnerText);
				} else {
					curData.Add (n.Attributes["id"].Value, n.Attributes["id"].Value);
				}

			}
		}
	}

	private void UpdateAllUI() {
		// FindObjectsOfTypeAll also returns inactive objects, and calling Awake first records
		// default text and metrics for keys that have not woken yet.
		UnityEngine.Object[] keys = Resources.FindObjectsOfTypeAll(typeof(LanguageKey));
		foreach(LanguageKey lk in keys) {
			if(lk.key != string.Empty) {
				lk.Awake();
				string data = string.Empty;
				float fontScale = 1;
				float fontLineSpacingScale = 1;
				if(curData.ContainsKey(lk.key)) {
					data = curData[lk.key];
					fontScale = Languages[currentLanguage].fontscale;
					fontLineSpacingScale = Languages[currentLanguage].fontlinespacingscale;
				} else {
					// A missing key shows as "&play&" for key "play" and uses the English metrics.
					data = "&" + lk.key + "&";
					fontScale = Languages[defaultLanguage].fontscale;
					fontLineSpacingScale = Languages[defaultLanguage].fontlinespacingscale;
				}
				if(lk.GetComponent<Text>() != null) {
					// An empty translation keeps the current text but still rescales it, so a
					// default size of 30 at fontscale 1.2 becomes 36.
					if(data != string.Empty) {
						lk.GetComponent<Text>().text = data;
					}
					lk.GetComponent<Text>().fontSize = Mathf.RoundToInt(lk.defaultFontSize * fontScale);
					lk.GetComponent<Text>().lineSpacing = lk.defaultFontLineSpacing * fontLineSpacingScale;
				} else if(lk.GetComponent<TextMesh>() != null) {
					if(data != string.Empty) {
						lk.GetComponent<TextMesh>().text = data;
					}
					lk.GetComponent<TextMesh>().fontSize = Mathf.RoundToInt(lk.defaultFontSize * fontScale);
					lk.GetComponent<TextMesh>().lineSpacing = lk.defaultFontLineSpacing * fontLineSpacingScale;
				}
			}
		}
	}

	public void SetLanguage(string language) {
		// Unknown names are ignored; only an accepted change is applied to the UI and saved.
		if(!AvailableLanguages.Contains(language)) return; 
		currentLanguage = language;
		ParseData();
		UpdateAllUI();
		PlayerPrefs.SetString("Language", currentLanguage);
	}
	
	/// <summary>
	/// Ids with no translation in the current language map to themselves, so only ids absent from
	/// the XML return defaultData.
	/// </summary>
	public string GetUIData(string dataID, string defaultData = "") {
		if(curData.ContainsKey(dataID))
			return curData[dataID];
		else
			return defaultData;
	}

}
