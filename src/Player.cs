/*
 * Holds one player's persistent state: money, stage progress, audio and quality settings, and
 * upgradeable properties. All of it is stored in PlayerPrefs under keys prefixed with playerName.
 * A single instance is reached through curPlayerInstance. Each setter writes its value to
 * PlayerPrefs immediately, and OnDestroy saves everything again. Stage progress has two counters:
 * companyStage, then endlessStage once companyStage reaches 201.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One formula for a property value, with a start value, a per-level delta, a name and a measure
/// label. PlayerProperty.GetValues evaluates it.
/// </summary>
[Serializable]
public class propMath
{
	public string name;
	public float start;
	public float delta;
	public string measure;
}

public class Player : MonoBehaviour 
{
	public string playerName;
	public bool muteSound;
	public bool muteMusic;
	public int quality;

	/// <summary>
	/// Read through money; SetMoney changes the value and persists it.
	/// </summary>
	public int _money = 100;
	public int money
	{
		get
		{
			return _money;
		}
	}

	public List<PlayerProperty> properties;
	public Dictionary<string, PlayerProperty> propsByName;

    public int companyStage = 1;
	public int endlessStage = 1;

	/// <summary>
	/// At companyStage 201 or more the player is in endless mode, and stage reports endlessStage
	/// instead of companyStage.
	/// </summary>
	public bool endlessMode
	{
		get
		{
			return companyStage >= 201;
		}
	}

	public int stage
	{
		get
		{
			if(companyStage >= 201)
			{
				return endlessStage;
			}
			else
			{
				return companyStage;
			}
		}
	}

	private static Player _curPlayerInstance = null;
	/// <summary>
	/// Returns the cached Player, or finds one in the scene, or instantiates the "Player" prefab
	/// from Resources. Only the prefab route marks the new object DontDestroyOnLoad and loads saved
	/// values; a Player found in the scene is returned as it is.
	/// </summary>
	public static Player curPlayerInstance
	{
		get
		{ 
			if(_curPlayerInstance == null)
			{
				_curPlayerInstance = (Player)FindObjectOfType(typeof(Player));
				if(_curPlayerInstance != null)
				{
					return _curPlayerInstance;
				}
				
				_curPlayerInstance = Instantiate(Resources.Load<Player>("Player"));
	      		DontDestroyOnLoad(_curPlayerInstance);
				_curPlayerInstance.LoadPropsFromPref();
				return _curPlayerInstance;
			}

			return _curPlayerInstance;
		}
	}

	/// <summary>
	/// Keeps the audio, quality and money settings but discards all other progress. Destroying the
	/// old instance runs its OnDestroy save first. PlayerPrefs.DeleteAll then wipes every key,
	/// those saved values included, before the fresh prefab copy is given the kept settings and
	/// saved.
	/// </summary>
	public static Player ResetPlayerProgress()
	{
		bool muteSound = curPlayerInstance.muteSound;
		bool muteMusic = curPlayerInstance.muteMusic;
		int quality = curPlayerInstance.quality;
		int money = curPlayerInstance.money;

		if(_curPlayerInstance != null)
		{
			DestroyImmediate(_curPlayerInstance.gameObject);
			_curPlayerInstance = null;
		}
		PlayerPrefs.DeleteAll();
		_curPlayerInstance = Instantiate(Resources.Load<Player>("Player"));
		_curPlayerInstance.muteSound = muteSound;
		_curPlayerInstance.muteMusic = muteMusic;
		_curPlayerInstance.quality = quality;
		_curPlayerInstance._money = money;
		_curPlayerInstance.SavePropsPref();

		return _curPlayerInstance;
	}

	/// <summary>
	/// Overwrites a field only when its key exists, so prefab defaults stay for anything never
	/// saved. Booleans are stored as bool.ToString() text ("True"/"False") and read back with
	/// bool.Parse.
	/// </summary>
	public void LoadPropsFromPref()
	{
		if(PlayerPrefs.HasKey(playerName + "_money"))
		{
			_money = PlayerPrefs.GetInt(playerName + "_money", 100);
		}

		if(PlayerPrefs.HasKey(playerName + "_stage"))
		{
			companyStage = PlayerPrefs.GetInt(playerName + "_stage", 1);
		}

		if(PlayerPrefs.HasKey(playerName + "_endlessStage"))
		{
			endlessStage = PlayerPrefs.GetInt(playerName + "_endlessStage", -1);
		}

		if(PlayerPrefs.HasKey(playerName + "_muteMusic"))
		{
			muteMusic = bool.Parse(PlayerPrefs.GetString(playerName + "_muteMusic", "false"));
		}

		if(PlayerPrefs.HasKey(playerName + "_muteSound"))
		{
			muteSound = bool.Parse(PlayerPrefs.GetString(playerName + "_muteSound", "false"));
		}

		if(PlayerPrefs.HasKey(playerName + "_quality"))
		{
			quality = PlayerPrefs.GetInt(playerName + "_quality", 0);
		}

		foreach (PlayerProperty property in properties) 
		{
			if(PlayerPrefs.HasKey(playerName + "_" + property.name + "_level"))
			{
				property.level = PlayerPrefs.GetInt(playerName + "_" + property.name + "_level", 0);
			}
		}	
	}
	
	/// <summary>
	/// Writes every scalar setting and every property level.
	/// </summary>
	public void SavePropsPref()
	{
		SavePropsPref("money");
		SavePropsPref("stage");
		SavePropsPref("endlessStage");
		SavePropsPref("muteMusic");
		SavePropsPref("muteSound");
		SavePropsPref("quality");

		foreach (PlayerProperty property in properties) 
		{
			SavePropsPref(property);
		}
	}

	public void SavePropsPref(PlayerProperty property)
	{
		PlayerPrefs.SetInt(playerName + "_" + property.name + "_level", property.level);
	}

	/// <summary>
	/// Writes only the named field; a string matching none of the names writes nothing.
	/// </summary>
	public void SavePropsPref(string str)
	{
		if(str == "money")
		{
			PlayerPrefs.SetInt(playerName + "_money", money);
		}
		
		if(str == "stage")
		{
			PlayerPrefs.SetInt(playerName + "_stage", companyStage);
		}

		if(str == "endlessStage")
		{
			PlayerPrefs.SetInt(playerName + "_endlessStage", endlessStage);
		}

		if(str == "muteMusic")
		{
			PlayerPrefs.SetString(playerName + "_muteMusic", muteMusic.ToString());
		}
		
		if(str == "muteSound")
		{
			PlayerPrefs.SetString(playerName + "_muteSound", muteSound.ToString());
		}
		
		if(str == "quality")
		{
			PlayerPrefs.SetInt(playerName + "_quality", quality);
		}
	}
	
	public void SetMoney(int value)
	{
		_money = value;
		SavePropsPref("money");
	}

	/// <summary>
	/// Updates whichever counter is active. Once a call sets companyStage to 201 or more, later
	/// calls update endlessStage.
	/// </summary>
	public void SetStage(int value)
	{
		if(companyStage < 201)
		{
			companyStage = value;
			SavePropsPref("stage");

		}
		else
		{
			endlessStage = value;
			SavePropsPref("endlessStage");
		}
	}

    public void SetCompanyStage(int value)
    {
        companyStage = value;
        SavePropsPref("stage");
    }

	public void SetEndlessStage(int value)
	{
		endlessStage = value;
		SavePropsPref("endlessStage");
	}
	
	public void MuteMusic(bool value)
	{
		muteMusic = value;
		SavePropsPref("muteMusic");
	}
	
	public void MuteSound(bool value)
	{
		muteSound = value;
		SavePropsPref("muteSound");
	}
	
	public void SetQuality(int value)
	{
		quality = value;
		SavePropsPref ("quality");
	}
	
	/// <summary>
	/// A maxLevel above zero caps the level; zero or less means no cap. With maxLevel 5, asking for
	/// level 7 stores 5.
	/// </summary>
	public void SetPropLevel(PlayerProperty property, int level)
	{
		if(property.maxLevel > 0 && level >= property.maxLevel)
		{
			property.level = property.maxLevel;
		}
		else
		{
			property.level = level;
		}
		SavePropsPref(property);
	}

	/// <summary>
	/// Builds the name lookup from the serialized list. Dictionary.Add throws if two properties
	/// share a name.
	/// </summary>
	private void Awake()
	{
		propsByName = new Dictionary<string, PlayerProperty>(properties.Count);
		
		foreach (PlayerProperty property in properties)
		{
			propsByName.Add(property.name, property);
		}
	}

	private void OnDestroy()
	{
		SavePropsPref();
	}

	public PlayerProperty GetPropByName(string name)
	{
		if(propsByName != null && propsByName.ContainsKey(name))
		{
			return propsByName[name];
		}
		else
		{
			return null;
		}
	}
	
	/// <summary>
	/// unlockCondition looks like "speed&gt;3; armor&gt;1". Spaces are removed, then the text is
	/// split on ';' and '&gt;'. The property is locked if any named property's level is below its
	/// number; an empty condition means unlocked. With speed at level 2, "speed&gt;3" is locked; at
	/// level 3 it is unlocked.
	/// </summary>
	public bool isPropLocked(PlayerProperty property)
	{
		if(property.unlockCondition == string.Empty)
		{
			return false;
		}

		bool result = false;

		string[] targetProperties = property.unlockCondition.Replace(" ", string.Empty).Split(';');
		foreach(string str in targetProperties)
		{
			string[] st = str.Split('>');
			PlayerProperty stProperty = GetPropByName(st[0]);
			if(stProperty.level < int.Parse(st[1]))
			{
				result = true;
			}
		}

		return result;
	}

	/// <summary>
	/// Parses unlockCondition the same way and maps each property name to its required level, still
	/// as text. A name repeated in the condition makes Add throw.
	/// </summary>
	public Dictionary<string, string> getLockPropsMap(PlayerProperty property)
	{
		string[] targetProperties = property.unlockCondition.Replace(" ", string.Empty).Split(';');
		Dictionary<string,string> result = new Dictionary<string,string>();
		
		foreach(string str in targetProperties)
		{
			string[] st = str.Split('>');
			result.Add(st[0], st[1]);
		}
		
		return result;
	}
}
