/*
 * Debug panel that fills its three fields from the current player on enable. It writes back each
 * value that parses as an integer, then reloads the upgrade map.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

using UnityEngine.SceneManagement;

public class DebugSet : MonoBehaviour {

	public InputField compLevel;
	public InputField endlessLevel;
	public InputField playerMoney;

	public void SetDebugData()
	{
		// A field that fails to parse leaves that value unchanged; debugValue is reused for all
		// three.
		int debugValue = 0;

		if(Int32.TryParse(compLevel.text, out debugValue))
			Player.curPlayerInstance.SetCompanyStage (debugValue);
		
		if(Int32.TryParse(endlessLevel.text, out debugValue))
			Player.curPlayerInstance.SetEndlessStage (debugValue);

		if(Int32.TryParse(playerMoney.text, out debugValue))
			Player.curPlayerInstance.SetMoney (debugValue);

		SceneManager.LoadScene ("MapUpgradeTree");
	}

	public void ResetUpgrades()
	{
		// The map is reloaded so it shows the reset progress.
		Player.ResetPlayerProgress ();

		SceneManager.LoadScene ("MapUpgradeTree");
	}


	void OnEnable()
	{
		compLevel.text = Player.curPlayerInstance.companyStage.ToString ();
		endlessLevel.text = Player.curPlayerInstance.endlessStage.ToString ();
		playerMoney.text = Player.curPlayerInstance.money.ToString ();
	}
}
