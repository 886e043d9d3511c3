// The prefabs, made once at the start as prefab objects (they never wake; Instantiate clones them)
// and registered with Resources under the names the scripts load them by.
using UnityEngine;
using UnityEngine.UI;
using static Build;

public static partial class Prefabs
{
	public static GameObject LoadingScreen;

	public static void Build()
	{
		LoadingScreen = Engine.Prefab(() =>
		{
			GameObject g = Ui("gui_LoadingScreen", null, typeof(Image));
			Label(g.transform, "txt_Loading", "Loading...", "loading");
			return g;
		});
		Battle.Prefabs();
	}
}
