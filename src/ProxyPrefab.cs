/*
 * Stores one prefab reference on a GameObject; the component has no behaviour of its own.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class ProxyPrefab : MonoBehaviour
{
	public	GameObject	prefab = null;
}
