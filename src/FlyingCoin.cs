using UnityEngine;

public class FlyingCoin : MonoBehaviour {
	
	public Transform m_cacheTransform;

	private Vector3 _position = new Vector3();
	private Vector3 _velocity = new Vector3();
	
	private float t;
	
	// Use this for initialization
	void Awake(){
		m_cacheTransform = this.transform;
	}
	
	void LateUpdate(){
		// Progress runs 0 to 1 over about half a second of scaled time, so the coin freezes while
		// the game is paused.
		t += (Time.deltaTime*2.0f);
		t = Mathf.Clamp01(t);
		
		// The free-flight position keeps drifting on its velocity; the curve blends it toward the
		// player's coin point.
		_position = _position+ (_velocity * Time.deltaTime);
		m_cacheTransform.position = Vector3.Lerp(
			_position,
			PlayerController.Instance.getCoinPoint,
			FlyingCoinManager.Instance.m_curve.Evaluate(t));
		// Clamp01 makes t reach exactly 1, so this fires once and the coin is returned to the pool
		// before crediting gold.
		if (t == 1){
			FlyingCoinManager.Instance.Pool(this);
			PlayerController.Instance.AddGold(1);
			PlayerController.Instance.PlayGoldEffect();
			FlyingCoinManager.Instance.m_coinAudio.Play();
		}
	}
	
	public void Spawn(Vector3 position, Vector3 direction){
		
		// Giving the coin an orienteered but heavily randomised velocity
		Vector3 lSpread = new Vector3 (Random.Range (-1f, 1f), Random.Range (-1f, 1f), Random.Range (-1f, 1f));
		lSpread *= 7f;
		// A small random head start staggers coins spawned together so they do not arrive in the
		// same frame.
		t = (0f + Random.Range(0.0f,0.1f));
		_velocity = direction;
		_velocity += lSpread;
		
		// Move to the designated position, and make sure it is a child of the active pool object (for cleanliness).
		m_cacheTransform.position = position;
		// Parenting to the active pool object makes the coin update, since the store parent is
		// inactive.
		m_cacheTransform.parent = FlyingCoinManager.Instance.m_poolActive.transform;
		_position = m_cacheTransform.position;
	}
}
