/*
 * Fits an orthographic camera to a world 18.5 units wide, recomputed every frame, in the editor
 * too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CameraSizeSetUP : MonoBehaviour
{
	void Awake(){
		SetUpCamSizePos();
	}

	void Update(){
		SetUpCamSizePos();
	}

	void SetUpCamSizePos(){
		float worldW = 18.5f;
		// The aspect is clamped to 1.4–1.65; at 1.6 the size is 18.5 / 3.2 ≈ 5.78.
		float worldAspectRatio = Mathf.Clamp((Screen.width*1f) / (Screen.height*1f), 1.4f, 1.65f);

		GetComponent<Camera>().orthographicSize = worldW / (2.0f * worldAspectRatio);
		// Uses the real aspect so the left edge stays at x = -9.25.
		transform.position = new Vector3 (-worldW / 2 + GetComponent<Camera>().orthographicSize * (Screen.width*1f) / (Screen.height*1f),
			transform.position.y, transform.position.z);
	}
}
