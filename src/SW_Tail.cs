/*
 * When Coll runs, it spawns the sw object from the pool at the parent's position, with no
 * rotation.
 */
using UnityEngine;

public class SW_Tail : MonoBehaviour
{
	public Transform sw;
	
	void Coll()
	{
		ObjectPool.InstantiateObjectInPool(sw.gameObject, transform.parent.position, Quaternion.identity);
	}
}
