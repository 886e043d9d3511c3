using UnityEngine;

/// <summary>
/// Asset holding the application's bundle id; the old menu loads it from Resources for the store page.
/// </summary>
public class BundleID : ScriptableObject
{
	public string bundleID;
}
