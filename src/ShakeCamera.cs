using UnityEngine;

/// <summary>
/// Shakes the camera it sits on around its resting position; the offset fades out over duration.
/// </summary>
public class ShakeCamera : MonoBehaviour
{
	public float duration = 0.3f;		// Seconds a shake lasts.
	public float powerToOffset = 0.01f;	// World units of offset per unit of shake power.

	private Vector3 restPosition;
	private float power;
	private float timeLeft;

	public void ShakeCameraNow(float power)
	{
		// A shake that starts during another keeps the first resting position.
		if (timeLeft <= 0)
			restPosition = transform.position;
		this.power = power;
		timeLeft = duration;
	}

	void Update()
	{
		if (timeLeft <= 0)
			return;

		timeLeft -= Time.deltaTime;
		if (timeLeft <= 0)
		{
			transform.position = restPosition;
			return;
		}

		Vector3 offset = Random.insideUnitCircle.normalized * power * powerToOffset * (timeLeft / duration);
		transform.position = restPosition + offset;
	}
}
