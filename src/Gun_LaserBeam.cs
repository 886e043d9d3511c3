/*
 * Stretches a sprite between two points: it is centred on their midpoint, turned about z to the
 * segment's angle and scaled in x to its length.
 */
using UnityEngine;

public class Gun_LaserBeam : MonoBehaviour {
	public Vector3 startPos;
	public Vector3 endPos;
	float angle;

	public void SetPosition(int index, Vector3 pos)
	{
		if (index == 0) {
			startPos = pos;
		} else {
			endPos   = pos;
		}
		PositionsUpdeted();
	}

	void PositionsUpdeted () {
		transform.position = Vector3.Lerp(startPos, endPos, 0.5f);
		angle = Vector3.Angle((endPos - startPos).normalized, Vector3.right);
		// Vector3.Angle is unsigned, from 0 to 180, so the angle is negated when the end lies
		// below the start.
		if(endPos.y < startPos.y)
			angle = -angle;
		transform.eulerAngles = new Vector3(0, 0, angle);
		transform.localScale = new Vector3((endPos - startPos).magnitude, transform.localScale.y, transform.localScale.z);
	}
}
