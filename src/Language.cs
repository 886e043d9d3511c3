/*
 * Holds a language id and two multipliers for each text's default font size and line spacing, both
 * 1 by default.
 */
using UnityEngine;
using UnityEngine.UI;

public class Language {
	public string name = string.Empty;
	public float fontscale = 1;
	public float fontlinespacingscale = 1;

	public Language(string _name = "", float _fontscale = 1, float _fontlinespacingscale = 1) {
		name = _name;
		fontscale = _fontscale;
		fontlinespacingscale = _fontlinespacingscale;
	}
}
