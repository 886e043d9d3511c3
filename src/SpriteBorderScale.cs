/*
 * Rebuilds a nine-slice sprite border so the corner pieces keep a fixed world size while the edges
 * and centre stretch to fill the space between them. It runs in Awake, in the editor too, and
 * picks parts by their order in the hierarchy.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SpriteBorderScale : MonoBehaviour {

	public Transform[] sprites;
	
	
	void Awake () {
		// Index 0 is this object's own transform, and the rest follow hierarchy order, so at least
		// ten transforms in a fixed order are needed.
		sprites = GetComponentsInChildren<Transform>();
		Transform center = sprites[1];
		
		float width = 1f; //set this to your sprite width manually, since using 'sprites[0].renderer.bounds.size.x' in the gameobject changes wit scale
		float xSc = (width / sprites[0].lossyScale.x);
		sprites[4].localScale = sprites[3].localScale = sprites[2].localScale = center.localScale = new Vector3(xSc, 1 / sprites[0].lossyScale.y, 1 / sprites[0].lossyScale.z);
		
		
		// A 64-pixel-tall sprite gives 0.64, so a 2-unit gap between corners scales an edge by
		// 3.125.
		float width2 = sprites[5].GetComponent<SpriteRenderer>().sprite.rect.height * (1f / 100f);
		Vector3 ts = sprites[0].InverseTransformPoint(sprites[1].renderer.bounds.max);
		Vector3 bs = sprites[0].InverseTransformPoint(sprites[2].renderer.bounds.min);
		
		sprites[7].localScale = sprites[5].localScale = new Vector3(1f / sprites[0].lossyScale.x, (bs.y - ts.y) / width2, 1 / sprites[0].lossyScale.z);
		ts = sprites[0].InverseTransformPoint(sprites[1].renderer.bounds.max);
		Vector3 ls = sprites[0].InverseTransformPoint(sprites[4].renderer.bounds.min);
		
		sprites[8].localScale = sprites[6].localScale = new Vector3((ls.x - ts.x) / width2, 1 / sprites[0].lossyScale.y, 1 / sprites[0].lossyScale.z);
		
		sprites[9].localScale = new Vector3((ls.x - ts.x) / width2, (bs.y - ts.y) / width2, 1 / sprites[0].lossyScale.z);
	}
}
