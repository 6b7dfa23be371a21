/*
 * On wake, multiplies the x scale by the UI camera's aspect ratio; a width of 1 becomes about 1.78
 * at 16:9.
 */
using UnityEngine;

public class MenuBackgroundScaler : MonoBehaviour
{
    private void Awake()
    {
        Transform transform = base.transform;
        Vector3 localScale = transform.localScale;
        transform.localScale = new Vector3(localScale.x * UICamera.mainCamera.aspect, localScale.y, localScale.z);
    }
}
