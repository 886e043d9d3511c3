/*
 * Each time it is enabled, it freezes every enemy in radius and shakes the camera.
 */
using UnityEngine;

public class SW_Freeze : SW_Weapon {
	
	public float freezeDamageMult =0;
	public float freezeTime = 0;
	
	void OnEnable(){
		foreach(Enemy enemy in GetEnemies()){
			enemy.Freeze(damage,freezeDamageMult,freezeTime);
		}
		cam.ShakeCameraNow(5);
        // Hands the object back to the pool once the particle system's duration has elapsed.
        Invoke("DestroyObjectDelayed", gameObject.GetComponent<ParticleSystem>().duration);
	}

	private void DestroyObjectDelayed()
	{
		ObjectPool.DestroyObjectInPool(gameObject);
	}
}
