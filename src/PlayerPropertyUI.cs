/*
 * Holds the UI text and image references for one property row, matched by propertyID, together
 * with the PlayerProperty it shows.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerPropertyUI : MonoBehaviour 
{
	public string propertyID;
	public Text nameTextBox;
	public Text levelTextBox;
	public Image lockerImage;
	public Text levelMaxTextBox;
	
	[HideInInspector]
	public PlayerProperty property;
}
