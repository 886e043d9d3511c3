/*
 * Base class for area weapons. It draws its radius as a gizmo, takes the main camera's ShakeCamera
 * in Awake, and finds the enemies within radius. Subclasses act in OnEnable, which runs after
 * Awake, so cam is already set.
 */
using UnityEngine;
using System.Collections.Generic;

public  class SW_Weapon : MonoBehaviour {
	
	public float radius;
	public float damage;
	private Collider[] Colliders;
	private Enemy enemy;
	private HashSet<Enemy> Enemies;

	protected ShakeCamera cam;
	private Vector3 pos;
	
	void OnDrawGizmosSelected() {
	    Gizmos.color = Color.white;
	    Gizmos.DrawWireSphere(transform.position, radius);
	}

	void Awake () {
		cam = Camera.main.GetComponent<ShakeCamera>();
	}
	
	protected HashSet<Enemy> GetEnemies(){
		// Flattens the query point to z = 0, then returns the distinct Enemy components on the
		// "Enemies" layer within radius. Using a HashSet counts an enemy with several colliders
		// only once.
		pos = transform.position;
		pos.z = 0;
		Enemies = new HashSet<Enemy>();	
		Colliders = Physics.OverlapSphere(pos,radius,1<<LayerMask.NameToLayer("Enemies"));
		foreach(Collider col in Colliders){
			if((enemy = col.GetComponent<Enemy>())!=null){
				Enemies.Add(enemy);
			}
		}
		return Enemies;
	}
}
