using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One panel of the older custom GUI: a tree of elements, Elements[0] being the panel's frame.
/// </summary>
public class CustomGUIComposer : MonoBehaviour
{
	public List<CustomGUIElement> Elements = new List<CustomGUIElement>();

	// Depth-first search of the element tree by name; null when no element has it.
	public CustomGUIElement GetGUIElementByName(string elementName)
	{
		foreach (CustomGUIElement element in Elements)
		{
			CustomGUIElement result = FindIn(element, elementName);
			if (result != null)
				return result;
		}
		return null;
	}

	private static CustomGUIElement FindIn(CustomGUIElement element, string elementName)
	{
		if (element.name == elementName)
			return element;
		foreach (CustomGUIElement child in element.chidren)
		{
			CustomGUIElement result = FindIn(child, elementName);
			if (result != null)
				return result;
		}
		return null;
	}
}
