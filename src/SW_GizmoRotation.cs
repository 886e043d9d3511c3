/*
 * Spins the object around the world back axis at rotSpeed degrees per second.
 */
using UnityEngine;

public class SW_GizmoRotation : MonoBehaviour {
	
	public float rotSpeed;
	
	// Update is called once per frame
	void Update () {
		this.transform.Rotate(Vector3.back,rotSpeed*Time.deltaTime,Space.World);
	}
}
