/*
 * Records the starting colours of all child sprite renderers on Awake and restores them whenever
 * the object is disabled. An object returned through ObjectPool therefore reappears with its
 * original colours.
 */
using UnityEngine;

public class PoolableObject : MonoBehaviour 
{
	private Color[] initSpriteColors;
	private SpriteRenderer[] spriteRenderers;
	
	void Awake () 
	{
		spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
		if(spriteRenderers != null && spriteRenderers.Length > 0)
		{
			initSpriteColors = new Color[spriteRenderers.Length];
			for (int i = 0; i < initSpriteColors.Length; i++)
			{
				initSpriteColors[i] = spriteRenderers [i].color;
			}
		}
	}

	void OnDisable()
	{
		if(initSpriteColors != null)
		{
			for(int i = 0; i < initSpriteColors.Length; i++)
			{
				spriteRenderers[i].color = initSpriteColors[i];
			}
		}
	}
}
