/*
 * Each time it is enabled, it hits every enemy in radius with damage and push, then shakes the
 * camera.
 */
using UnityEngine;

public class SW_Explosion : SW_Weapon {
	
	public float push = 0;
	
	void OnEnable(){
		foreach(Enemy enemy in GetEnemies()){
			enemy.Hit(damage,push);
		}
		cam.ShakeCameraNow(10);
	}
}
