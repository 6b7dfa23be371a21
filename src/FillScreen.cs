using UnityEngine;

public class FillScreen : MonoBehaviour 
{
	[SerializeField]
	private Camera 	m_Camera;
	
	// Use this for initialization
	void Start () 
	{
		// Set the position of this panel to the desired distance from camera
		float dist = m_Camera.nearClipPlane + 0.01f;
		// Placed just past the near clip plane so the quad isn't clipped and covers the whole
		// view.
		transform.position = m_Camera.transform.position + m_Camera.transform.forward * dist;
		transform.LookAt(m_Camera.transform);
		transform.Rotate(90.0f, 0.0f, 0.0f);
		
		// Set the scale of this panel based on the camera settings so it fills the view
		float scale = Mathf.Tan(m_Camera.fieldOfView * Mathf.Deg2Rad * 0.5f) * dist * 2.0f / 10.0f;
		transform.localScale = new Vector3(scale * m_Camera.aspect, 1.0f, scale);
	}
}
