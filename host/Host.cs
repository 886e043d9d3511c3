// The host: does the engine's part for the scripts. It registers the scenes and prefabs, loads
// the first scene, runs frames, takes the user's commands and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Drives the engine from text commands. Exec applies one command, steps the frame and returns any
/// error; Show prints the current screen.
/// </summary>
public class Host
{
	/// <summary>
	/// Set by the quit command, or copied from Engine.quitRequested after a step.
	/// </summary>
	public bool quit;

	/// <summary>
	/// Scenes are registered and prefabs built before the first scene is loaded. One Step then
	/// starts that scene.
	/// </summary>
	public void Boot(string firstScene = "Enter")
	{
		Engine.AddScene("Enter", Scenes.Enter);
		Engine.AddScene("MapUpgradeTree", Scenes.Map);
		Engine.AddScene("GameOnLevel", Battle.Scene);
		Engine.AddScene("Final", Scenes.Final);
		Prefabs.Build();
		Engine.LoadNow(firstScene);
		Engine.Step();
	}

	public void Quit()
	{
		// Takes a snapshot with ToList first, because destroying objects while enumerating the
		// scene would change the collection being walked.
		foreach (GameObject g in Engine.SceneObjects().Where(g => g.transform.parent == null).ToList())
			UnityEngine.Object.DestroyImmediate(g);
	}

	public void Wait(float seconds)
	{
		// Runs 60 frames per second asked for; 1.5 seconds gives 90 frames. It stops early once
		// the engine asks to quit, and zero or negative seconds run no frames.
		for (int i = Mathf.RoundToInt(seconds * 60); i > 0 && !Engine.quitRequested; i--) Engine.Step();
	}

	// Runs one command line and returns what it prints.
	public string Exec(string line)
	{
		// Splits into at most three parts: command, name and the rest. For example, "type
		// inp_Money 5000" gives the field name and "5000" as its text.
		string[] w = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return "";
		string name = w.Length > 1 ? w[1] : "";
		string error = null;
		switch (w[0])
		{
			case "click": error = Click(name); break;
			case "down": error = Pointer(name, EventTriggerType.PointerDown); break;
			case "up": error = Pointer(name, EventTriggerType.PointerUp); break;
			case "enter": error = Pointer(name, EventTriggerType.PointerEnter); break;
			case "exit": error = Pointer(name, EventTriggerType.PointerExit); break;
			case "type":
				InputField field = Control(name)?.GetComponent<InputField>();
				if (field == null) error = "no input field " + name;
				else field.text = w.Length > 2 ? w[2] : "";
				break;
			case "mouse":
				// Joins name and rest back together and splits them again, so "mouse 100 200"
				// yields two numbers and "mouse 100" fails the length check.
				string[] xy = (name + " " + (w.Length > 2 ? w[2] : "")).Split(' ', StringSplitOptions.RemoveEmptyEntries);
				if (xy.Length != 2 || !float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
					|| !float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float y))
					return "usage: mouse X Y\n";
				Input.mousePosition = new Vector3(x, y, 0);
				break;
			// Tap steps one frame here and then another at the common Step below, so it runs two
			// frames.
			case "tap": Input.Tap(); Step(); break;
			// The only key this can send is Escape.
			case "key": Input.PressEscape(); break;
			case "background":
				// Sends OnApplicationPause(true) to every script on every active object, from a
				// snapshot taken before any handler runs.
				foreach (MonoBehaviour m in Engine.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<MonoBehaviour>()).ToList())
					Engine.Call(m, "OnApplicationPause", true);
				break;
			case "wait":
				// Wait and show return without the extra Step that the other commands get.
				if (!float.TryParse(name, NumberStyles.Float, CultureInfo.InvariantCulture, out float s)) return "usage: wait SECONDS\n";
				Wait(s);
				return Quitting();
			case "show": return Show();
			case "quit": quit = true; return "";
			default: return "unknown command: " + w[0] + "\n";
		}
		// A failed command returns its message and does not step.
		if (error != null) return error + "\n";
		Step();
		return Quitting();
	}

	// A frame; after a scene load one more, so that the new scene has started when it is shown.
	static void Step()
	{
		// Engine.loads changes when a scene loads, and this comparison is what detects that.
		int loads = Engine.loads;
		Engine.Step();
		if (Engine.loads != loads) Engine.Step();
	}

	string Quitting()
	{
		if (Engine.quitRequested) quit = true;
		// Always returns an empty string; its only effect is on `quit`.
		return "";
	}

	// The active object named NAME (or PARENT/CHILD).
	public static GameObject Control(string name)
	{
		// Splits only at the first '/'. The first active object with the head name whose path
		// resolves to an active object wins. For example, "cb_Language/txt_Selected" finds the
		// combo box's caption.
		string[] path = name.Split('/', 2);
		foreach (GameObject g in Engine.SceneObjects().Where(g => g.name == path[0] && g.activeInHierarchy))
		{
			Transform t = path.Length > 1 ? g.transform.Find(path[1]) : g.transform;
			if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
		}
		return null;
	}

	string Click(string name)
	{
		GameObject g = Control(name);
		if (g == null) return "no active control " + name;
		Button b = g.GetComponent<Button>();
		Toggle t = g.GetComponent<Toggle>();
		// A disabled button or toggle returns a message instead of being pressed.
		if (b != null) { if (b.interactable) b.onClick.Invoke(); else return name + " is not interactable"; }
		else if (t != null) { if (t.interactable) t.Click(); else return name + " is not interactable"; }
		else return Pointer(name, EventTriggerType.PointerClick);
		return null;
	}

	string Pointer(string name, EventTriggerType type)
	{
		GameObject g = Control(name);
		EventTrigger trigger = g?.GetComponent<EventTrigger>();
		Collider2D collider = g?.GetComponent<Collider2D>();
		// Refuses when there is no trigger, when the trigger lacks this event, or when a
		// Collider2D exists but is disabled.
		if (trigger == null || !trigger.Handles(type) || collider != null && !collider.enabled) return "no " + type + " on " + name;
		trigger.Send(type);
		return null;
	}

	public string Show()
	{
		StringBuilder sb = new StringBuilder("== " + Engine.activeScene + " ==\n");
		List<string> controls = new List<string>();
		foreach (GameObject g in Engine.SceneObjects().Where(g => g.activeInHierarchy))
		{
			// Text drawn fully transparent is not on the screen.
			string text = g.GetComponent<Text>() is Text x && x.color.a > 0 ? x.text : g.GetComponent<TextMesh>() is TextMesh m && m.color.a > 0 ? m.text : null;
			// Captions of controls are shown with the control; a panel scaled to nothing shows nothing.
			bool caption = g.GetComponent<Selectable>() != null || g.name.StartsWith("lbl_") && g.transform.parent?.GetComponent<Selectable>() != null;
			if (!string.IsNullOrEmpty(text) && !caption && g.transform.lossyScale.x != 0) sb.Append(g.name + ": " + text.Replace("\n", " | ") + "\n");
			// Children of a combo box are printed as parent/child, which is the same form Control
			// accepts.
			string name = g.transform.parent?.GetComponent<gui_ComboBox>() != null ? g.transform.parent.name + "/" + g.name : g.name;
			// Uses the object's own Text, or failing that its "lbl_" caption child, as the text
			// shown next to the control.
			Text own = g.GetComponent<Text>() ?? g.transform.Find("lbl_" + g.name)?.GetComponent<Text>();
			string shown = own != null && own.gameObject.activeSelf ? " \"" + own.text + "\"" : "";
			if (g.GetComponent<Button>() is Button b) controls.Add(name + shown + (b.interactable ? "" : " (disabled)"));
			else if (g.GetComponent<Toggle>() is Toggle t) controls.Add(name + shown + (t.isOn ? " [x]" : " [ ]"));
			else if (g.GetComponent<InputField>() is InputField f) controls.Add(name + " \"" + f.text + "\"");
			else if (g.GetComponent<EventTrigger>() != null && (g.GetComponent<Collider2D>()?.enabled ?? true)) controls.Add(name);
		}
		foreach (string label in GUI.labels) sb.Append(label + "\n");
		// The bugs on the field, where `mouse X Y` aims at their middle.
		foreach (Enemy e in Engine.SceneObjects().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Enemy>()).Where(e => e != null))
		{
			// Projects the middle of the enemy's box to screen pixels; an enemy without a box uses
			// its pivot.
			Vector3 s = Camera.main.WorldToScreenPoint(e.transform.TransformPoint(e.GetComponent<BoxCollider>()?.center ?? Vector3.zero));
			// The "(Clone)" suffix is stripped, so the printed name matches the prefab's.
			sb.Append("bug " + e.name.Replace("(Clone)", "") + " at " + Mathf.RoundToInt(s.x) + " " + Mathf.RoundToInt(s.y)
				+ " life " + Mathf.RoundToInt(e.curLife) + "/" + Mathf.RoundToInt(e.life) + "\n");
		}
		sb.Append("controls: " + string.Join(", ", controls) + "\n");
		return sb.ToString();
	}
}
