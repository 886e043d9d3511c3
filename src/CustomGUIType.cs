/// <summary>
/// Element type of the older custom GUI.
/// </summary>
public enum CustomGUIType
{
	button,
	box,
	textfield
}
