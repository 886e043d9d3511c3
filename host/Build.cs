// Helpers the host builds its scenes and prefabs with, in code: objects, labels, buttons,
// toggles, panels and animator states.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Helpers that create objects with their components, and usually their children and listeners, in
/// a single call.
/// </summary>
public static class Build
{
	public static GameObject Obj(string name, Transform parent, params Type[] types)
	{
		GameObject g = new GameObject(name, types);
		// With worldPositionStays false, the child keeps its default local position under the
		// parent. A null parent leaves the object at the scene root.
		if (parent != null) g.transform.SetParent(parent, false);
		return g;
	}

	/// <summary>
	/// The RectTransform is added first, at creation, and the other components after it.
	/// </summary>
	public static GameObject Ui(string name, Transform parent, params Type[] types)
	{
		GameObject g = Obj(name, parent, typeof(RectTransform));
		foreach (Type t in types) g.AddComponent(t);
		return g;
	}

	/// <summary>
	/// Sets the local position and returns the same object, so it can be chained after Obj or Ui.
	/// </summary>
	public static GameObject At(this GameObject g, float x, float y, float z = 0)
	{
		g.transform.localPosition = new Vector3(x, y, z);
		return g;
	}

	// A label; with a key it is translated by LanguageSet.
	public static Text Label(Transform parent, string name, string text, string key = null)
	{
		Text t = Ui(name, parent, typeof(Text)).GetComponent<Text>();
		t.text = text;
		// Every label gets the same font size, 30.
		t.fontSize = 30;
		// Labels without a key, such as the empty ones the scripts fill in, get no LanguageKey.
		if (key != null) t.gameObject.AddComponent<LanguageKey>().key = key;
		return t;
	}

	/// <summary>
	/// Unlike Label, this always adds a LanguageKey.
	/// </summary>
	public static TextMesh Mesh(Transform parent, string name, string text, string key)
	{
		TextMesh t = Obj(name, parent, typeof(MeshRenderer), typeof(TextMesh)).GetComponent<TextMesh>();
		t.text = text;
		t.gameObject.AddComponent<LanguageKey>().key = key;
		return t;
	}

	public static Button Btn(Transform parent, string name, string caption, string key, UnityAction onClick)
	{
		Button b = Ui(name, parent, typeof(Image), typeof(Button)).GetComponent<Button>();
		// The caption child is named "lbl_" plus the button's name. Host.Show relies on that name
		// to print the caption with the control instead of as loose text.
		if (caption != null) Label(b.transform, "lbl_" + name, caption, key);
		if (onClick != null) b.onClick.AddListener(onClick);
		return b;
	}

	public static Toggle Tgl(Transform parent, string name, string caption, string key, ToggleGroup group, UnityAction<Toggle> onChange, bool on = false)
	{
		Toggle t = Ui(name, parent, typeof(Image), typeof(Toggle)).GetComponent<Toggle>();
		if (caption != null) Label(t.transform, "lbl_" + name, caption, key);
		t.group = group;
		// isOn is set before the listener is added, so the starting value never calls onChange.
		t.isOn = on;
		// Wraps the handler so it receives the toggle itself, not just the new bool.
		if (onChange != null) t.onValueChanged.AddListener(_ => onChange(t));
		return t;
	}

	public static GUI_Animator Panel(Transform parent, string name, GUI_Animator.AnimationType type = GUI_Animator.AnimationType.SimpleAppear, bool active = false)
	{
		GameObject g = Ui(name, parent, typeof(Image));
		GUI_Animator a = g.AddComponent<GUI_Animator>();
		a.animType = type;
		// Panels start inactive unless `active` is passed.
		g.SetActive(active);
		return a;
	}

	public static EventTrigger Pointer(GameObject g, EventTriggerType type, UnityAction call)
	{
		// Reuses an existing EventTrigger, so several pointer events on one object share one
		// trigger.
		EventTrigger t = g.GetComponent<EventTrigger>() ?? g.AddComponent<EventTrigger>();
		t.Add(type, call);
		return t;
	}

	public static Sprite Sprite(string name) { return Resources.Load<Sprite>(name); }

	public static SpriteRenderer SpriteObj(string name, Transform parent, string sprite = null)
	{
		SpriteRenderer r = Obj(name, parent, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
		// The sprite name defaults to the object's name. For example, SpriteObj("shipPoint", null)
		// loads "shipPoint".
		r.sprite = Sprite(sprite ?? name);
		return r;
	}

	public static Camera Camera(float size, float x = 0, float y = 0)
	{
		GameObject g = Obj("Main Camera", null, typeof(Camera));
		// The tag lets Camera.main, which Host.Show uses, find this camera.
		g.tag = "MainCamera";
		g.transform.position = new Vector3(x, y, -10);
		Camera c = g.GetComponent<Camera>();
		c.orthographicSize = size;
		return c;
	}

	// Animator states: a state with its length, whether it loops or which state follows it, and
	// its events (normalized time, message).
	public static AnimatorController.State State(string name, float length, bool loop, string next = null, params (float, string)[] events)
	{
		AnimatorController.State s = new AnimatorController.State { name = name, length = length, loop = loop, next = next };
		// Events are kept in the order they are passed.
		foreach ((float at, string message) in events) s.events.Add(new System.Collections.Generic.KeyValuePair<float, string>(at, message));
		return s;
	}

	public static AnimatorController.Transition When(string from, string parameter, int value, string to)
	{
		// A transition taken when the integer parameter equals `value`.
		return new AnimatorController.Transition { from = from, parameter = parameter, value = value, to = to };
	}

	public static AnimatorController.Transition Trigger(string from, string trigger, string to)
	{
		// For a trigger, `parameter` holds the trigger's name.
		return new AnimatorController.Transition { from = from, parameter = trigger, trigger = true, to = to };
	}
}
