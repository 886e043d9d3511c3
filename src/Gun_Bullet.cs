/*
 * A pooled projectile that lives at most two seconds and reacts to only one trigger. On hitting an
 * Enemy it passes on damage and push; a fatal shot doubles the damage and spawns a pooled effect.
 * Either way the bullet disables its collider, becomes kinematic and returns to the pool.
 */
using UnityEngine;

public class Gun_Bullet : MonoBehaviour {
	public float         speed;
	public float         damage;
	public float         push;
	public bool          fatalShot;
	public Transform     fatalShotPrfab;
	bool                 hitSomething;
	Vector3				 fatalPos;

	void OnEnable () {
		GetComponent<Collider>().enabled = true;
		GetComponent<Rigidbody>().isKinematic = false;
		hitSomething = false;
		// The pool reuses this object, so enabling rearms it, and OnDisable cancels the timer so
		// it can't fire during a later use.
		Invoke("DestroyBullet", 2);
	}

	void OnDisable () {
		CancelInvoke();
	}

	void DestroyBullet () {
		GetComponent<Collider>().enabled = false;
		GetComponent<Rigidbody>().isKinematic = true;
		ObjectPool.DestroyObjectInPool(gameObject);
	}

	void OnTriggerEnter (Collider other) {
		// Stops a second trigger from the same flight hitting again.
		if(hitSomething) return;
		hitSomething = true;
		Enemy e = other.gameObject.GetComponent <Enemy> ();
		if(e != null) {
			if(fatalShot) {
				// Doubling writes to the field itself, so a later use carries it only until Gun
				// sets damage again before firing.
				damage *= 2;
				if(e.explosionPositionT != null) {
					fatalPos = e.explosionPositionT.position;
				} else {
					fatalPos = transform.position;
				}
				ObjectPool.InstantiateObjectInPool(fatalShotPrfab.gameObject, fatalPos, Quaternion.identity);
			}
			e.Hit(damage, push);
		} 

		GetComponent<Collider>().enabled = false;
		GetComponent<Rigidbody>().isKinematic = true;
		ObjectPool.DestroyObjectInPool(gameObject);
	}
}
