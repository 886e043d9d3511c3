/*
 * Creates a gas cloud that lasts gasTime seconds and shortens its particle lifetime to match.
 * Every frame, it damages and slows the enemies inside its radius.
 */
using UnityEngine;

public class SW_Gas : SW_Weapon {
	
	public float slowDownMult = 0; 
	public float gasTime = 0;
	
	void OnEnable(){
		gameObject.GetComponent<ParticleSystem>().startLifetime = gasTime;
		Invoke("DestroyObject",gasTime);
		cam.ShakeCameraNow(4);
	}
	void OnDisable(){
		// Clears the pending DestroyObject call, so a cloud returned to the pool early is not
		// disabled later after it has been reused.
		CancelInvoke();
	}
	
	void DestroyObject(){
        ObjectPool.DestroyObjectInPool(gameObject);
	}
	
	void Update(){
		foreach(Enemy enemy in GetEnemies()){
			// Damage is scaled by frame time, so enemies take about damage per second.
			enemy.Hit2(damage * Time.deltaTime);
			enemy.ChangeMoveSpeed(slowDownMult);
			enemy.ChangeAttackSpeed(slowDownMult);
   	 	}
	}
}
