/*
 * Holds a special weapon's button, reload timer and bomb layout. CalcPositions builds four
 * alternative sets of bomb offsets around the drop point, and UpdateTimer refills the timer each
 * frame until the weapon is ready.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class SpecWeapon
{
	public string name;

	public GameObject gizmo;

	public Transform prefab;

	public Transform tail;

	[HideInInspector]
	public float StartTime;

	[HideInInspector]
	public Button btn_Button;

	public SW_Timer gui_Timer;

	[HideInInspector]
	public int numOfBombs;

	[HideInInspector]
	public Vector3[][] PrefabPositions;

	[HideInInspector]
	public Vector3 position;

	[HideInInspector]
	public int prefabPosIndx;

	[HideInInspector]
	public int curValeyIndex;

	public bool isReady = true;

	public static float reloadTime = 1f;

	public void CalcPositions()
	{
		gizmo.gameObject.SetActive(false);
		PrefabPositions = new Vector3[4][];
		if (numOfBombs == 1)
		{
			for (int i = 0; i < 4; i++)
			{
				PrefabPositions[i] = new Vector3[1];
				float radius = prefab.GetComponent<SW_Weapon>().radius;
				gizmo.transform.localScale = new Vector3(radius, radius, radius);
			}
			return;
		}
		float bombRadius = prefab.GetComponent<SW_Weapon>().radius;
		// The ring radius grows by a fifth of the bomb radius per bomb, from 0.9 of it at three
		// bombs: a radius of 1 gives 0.7 for two bombs, 0.9 for three and 1.3 for five.
		float circleRadius = bombRadius - bombRadius * 0.1f + 0.2f * bombRadius * (numOfBombs - 3);
		int bombsToSpawn = numOfBombs;
		// Above four bombs one is kept off the ring; its entry stays the zero vector, the centre.
		if (numOfBombs > 4)
		{
			bombsToSpawn--;
		}
		for (int j = 0; j < 4; j++)
		{
			// Each set is rotated by 45 degrees per index plus 0 to 13 random degrees.
			int offset = 45 * j + UnityEngine.Random.Range(0, 14);
			PrefabPositions[j] = new Vector3[numOfBombs];
			int k = 0;
			while (k < bombsToSpawn)
			{
				PrefabPositions[j][k].x = circleRadius * Mathf.Cos(k * 360f / bombsToSpawn * Mathf.PI / 180f + 
					Mathf.Deg2Rad * offset);
				PrefabPositions[j][k].y = circleRadius * Mathf.Sin(k * 360f / bombsToSpawn * Mathf.PI / 180f + 
					Mathf.Deg2Rad * offset);
				k++;
			}
			GameOnLevel.RandomizeArray<Vector3>(PrefabPositions[j]);
		}
		gizmo.transform.localScale = new Vector3(circleRadius + bombRadius, circleRadius + bombRadius, circleRadius + bombRadius);
	}

	public bool UpdateTimer()
	{
		if (!isReady)
		{
			// Fills at deltaTime over reloadTime, a static value shared by all weapons; true is
			// returned only on the frame the weapon becomes ready.
			gui_Timer.value += (1f / reloadTime) * Time.deltaTime;
			if (gui_Timer.value >= 1f)
			{
				isReady = true;
				gui_Timer.gameObject.SetActive(false);
				btn_Button.interactable = true;
				return true;
			}
		}
		return false;
	}
}
