/*
 * One upgradeable player stat, holding its level, price rules, unlock condition and value
 * formulas. Its price step depends on whether the current player is in endless mode.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class PlayerProperty
{
	public string name;
	public string displayName;
	public string description;
	public PlayerPropertyUI uiElement;
	public int level;
	public int maxLevel;
	public int startPrice;
	public int priceDelta_comp;
	public int priceDelta_endless;
	public string unlockCondition;
	public propMath[] Math;

    /// <summary>
    /// Reads and writes priceDelta_endless or priceDelta_comp, depending on
    /// Player.curPlayerInstance.endlessMode at the moment of the call.
    /// </summary>
    public int priceDelta
	{
		set
		{
			if(Player.curPlayerInstance.endlessMode)
			{
				priceDelta_endless = value;
			}
			else
			{
				priceDelta_comp = value;
			}
		}
		
		get
		{
			if(Player.curPlayerInstance.endlessMode)
			{
				return priceDelta_endless;
			}
			else
			{
				return priceDelta_comp;
			}
		}
	}
	
	/// <summary>
	/// With startPrice 100, level 2 and priceDelta 50, the price is 100 + 2 × 50 = 200.
	/// </summary>
	public int CurPrice
	{
		get
		{
			return startPrice + level * priceDelta;
		}
	}

	/// <summary>
	/// Each value is (start + delta × (lvl − 1)) × min(1, lvl). With start 10, delta 2 and level 3,
	/// that is 14; at level 0 the factor is 0, so the value is 0.
	/// </summary>
	public float[] GetValues(bool nextLevel = false)
	{
		float[] result;
		
		int lvl = level;
		if(nextLevel)
		{
			lvl = level + 1;
		}

		if(Math != null)
		{
			result = new float[Math.Length];
			
			for(int i = 0; i < Math.Length; i++)
			{
				result[i] = (Math[i].start + Math[i].delta * (lvl - 1)) * Mathf.Min(1, lvl);
			}
		}
		else
		{
			result = new float[0];
		}

		return result;
	}
}
