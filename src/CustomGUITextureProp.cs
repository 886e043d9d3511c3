/// <summary>
/// Element scale proportions of the older custom GUI.
/// </summary>
public enum CustomGUITextureProp
{
	small
}
