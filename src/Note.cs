/*
 * Holds a multi-line text note on a GameObject, edited in the Inspector.
 */
using UnityEngine;

public class Note : MonoBehaviour {

	[Multiline]
	public string note;
	
}
