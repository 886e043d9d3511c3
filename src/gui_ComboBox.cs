using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// A list of items, each a button under this object; picking one selects it, shows it in the
/// caption and calls onValueChanged with the box.
/// </summary>
public class gui_ComboBox : MonoBehaviour
{
	[Serializable]
	public class ComboBoxEvent : UnityEvent<gui_ComboBox> { }

	public ComboBoxEvent onValueChanged = new ComboBoxEvent();
	public Text caption;				// Shows the selected item.

	private List<Text> items = new List<Text>();
	private int _selectedIndex = -1;

	public int selectedIndex
	{
		get { return _selectedIndex; }
	}

	public string selectedItem
	{
		get { return _selectedIndex < 0 ? string.Empty : items[_selectedIndex].text; }
	}

	// text - the item's text; key - its LanguageKey, so that it re-translates (empty: none). The
	// item is named after its key, else its text, so that its name is the same in every language.
	public void AddItem(string text, string key)
	{
		GameObject item = new GameObject(key != string.Empty ? key : text, typeof(RectTransform), typeof(Text), typeof(Button));
		item.transform.SetParent(transform, false);
		Text label = item.GetComponent<Text>();
		label.text = text;
		if (key != string.Empty)
			item.AddComponent<LanguageKey>().key = key;
		int index = items.Count;
		items.Add(label);
		item.GetComponent<Button>().onClick.AddListener(() => Pick(index));
	}

	public void SetSelectedItem(string text)
	{
		SetSelectedItem(items.FindIndex(t => t.text == text));
	}

	public void SetSelectedItem(int index)
	{
		if (index < 0 || index >= items.Count)
			return;
		_selectedIndex = index;
		if (caption == null)
			return;
		caption.text = items[index].text;
		// The caption re-translates with the selected item's key.
		LanguageKey itemKey = items[index].GetComponent<LanguageKey>();
		LanguageKey captionKey = caption.GetComponent<LanguageKey>();
		if (captionKey == null && itemKey != null)
			captionKey = caption.gameObject.AddComponent<LanguageKey>();
		if (captionKey != null)
			captionKey.key = itemKey != null ? itemKey.key : string.Empty;
	}

	private void Pick(int index)
	{
		SetSelectedItem(index);
		onValueChanged.Invoke(this);
	}
}
