/*
 * Fades a row of child Images in as value goes from 0 to 1. Alphas are only recomputed when value
 * changes, and the component also runs in the editor.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class SW_Timer : MonoBehaviour {

	private int numOfLines;

	private Color color = Color.white;
	private Image[] sprites;

	[Range(0,1)]
    public float value;
    private float _prevValue = -1;

	void Start () 
	{
		// Includes this object's own Image if it has one. The loop writes only to index 1 onward,
		// so the first found Image keeps its colour.
		sprites = gameObject.GetComponentsInChildren <Image>();
	}
	void Update() 
	{
		if (value != _prevValue && sprites != null)
		{
            for (int i = 0; i < sprites.Length - 1; i++)
			{
                // Each segment fades over a band of value that overlaps its neighbours by 0.1,
                // except at the two ends. For i = 2 the band is 0.1 to 0.4, so a value of 0.25
                // gives alpha 0.5.
                float v0 = i != 0 ? (i / 10.0f) - 0.1f : (i / 10.0f);
                float v1 = i != sprites.Length - 2 ? ((i + 1) / 10.0f) + 0.1f : ((i + 1) / 10.0f);
				color.a = (value - v0) / (v1 - v0);
                sprites[i + 1].color = color;
			}
			_prevValue = value;
		}
	}
}
