/*
 * Each frame it publishes the camera's rotation, position and normalized forward vector to the
 * Billboard statics, which Billboard and CharacterController read later, in LateUpdate.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class BillboardController : MonoBehaviour
{
    private Transform p_TransformCache;

    // Use this for initialization
    void Start()
    {
        p_TransformCache = transform;
        // Perspective sorting orders transparent objects by their distance from the camera.
        GetComponent<Camera>().transparencySortMode = TransparencySortMode.Perspective;
    }

    // Update is called once per frame
    void Update()
    {
        Billboard.s_Direction = Quaternion.LookRotation(p_TransformCache.forward);
        Billboard.s_CameraPosition = p_TransformCache.position;
        Billboard.s_CameraView = p_TransformCache.forward.normalized;
    }
}
