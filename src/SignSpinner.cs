using UnityEngine;

public class SignSpinner : MonoBehaviour 
{
	Transform	_transformCache;

	void Awake()
	{
		_transformCache = transform;
	}

	// Update is called once per frame
	void Update () 
	{
		_transformCache.Rotate(Vector3.up, 90f * Time.deltaTime);
	}
}
