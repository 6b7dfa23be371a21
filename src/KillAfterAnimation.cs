/*
 * Destroys its GameObject on the first frame its Animation is not playing, including when the
 * animation was never started.
 */
using UnityEngine;

public class KillAfterAnimation : MonoBehaviour {

    private Animation p_aniamtion;

	// Use this for initialization
	void Awake ()
    {
        p_aniamtion = GetComponent<Animation>();
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (!p_aniamtion.isPlaying)
        {
            Destroy (gameObject);
        }
    }
}
