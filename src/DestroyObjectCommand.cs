/*
 * Removes this object, or its parent, when DestroyCommand runs. It either destroys the object
 * outright or returns it to the object pool.
 */
using UnityEngine;

public class DestroyObjectCommand : MonoBehaviour 
{
	public bool notUseObjectPool = false;

	public bool destroyParent = true;

	void DestroyCommand()
	{
		if(notUseObjectPool)
		{
			// Falls back to this object when there is no parent.
			if(destroyParent && transform.parent != null)
				 Destroy(transform.parent.gameObject);
			else Destroy (gameObject);
		}
		else 
		{
			if (destroyParent && transform.parent != null)
				ObjectPool.DestroyObjectInPool (transform.parent.gameObject);
			else ObjectPool.DestroyObjectInPool (gameObject);
		}
	}

}
