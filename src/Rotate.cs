using UnityEngine;

public class Rotate : MonoBehaviour {
	public Vector3 rotateSpeed;
	
	// Update is called once per frame
	void Update () {
		// Scaled by deltaTime so rotateSpeed is degrees per second, independent of frame rate.
		transform.Rotate(rotateSpeed * Time.deltaTime);
	}
}
