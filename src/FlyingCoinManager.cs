using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps a pool of coins where entries below _current are in flight and the rest are free.
/// </summary>
public class FlyingCoinManager : SingletonMonoBehaviour<FlyingCoinManager> {
	
	public Object m_coin;
	[HideInInspector]
	public GameObject m_poolStore;

	[HideInInspector]
	public GameObject m_poolActive;

	public AudioCue m_coinAudio;

	
	public AnimationCurve m_curve;
	
	List<FlyingCoin> _pool = null;
	int _current = 0;

	private new void Awake() 
	{
		base.Awake();

		// The store is inactive so pooled coins stop running LateUpdate; the active object hosts
		// coins in flight.
		m_poolStore = new GameObject("FlyingCoinPoolStore");
		m_poolStore.SetActive(false);
		m_poolActive = new GameObject("FlyingCoinPoolActive");
		m_poolActive.SetActive(true);

		m_poolStore.transform.parent = m_Transform;
		m_poolActive.transform.parent = m_Transform;
		
		m_poolStore.hideFlags = HideFlags.HideInHierarchy;
		m_poolActive.hideFlags = HideFlags.HideInHierarchy;

		// Capacity 32 sets the initial pool size; the loop runs to Capacity, so it creates exactly
		// 32 coins.
		_pool = new List<FlyingCoin> (32);
		for (int i = 0; i < _pool.Capacity; i++) {
			GameObject lCoin = Instantiate (m_coin, Vector3.zero, Quaternion.identity) as GameObject;
			lCoin.transform.localScale = Vector3.one * 0.6f;
			FlyingCoin inst = lCoin.AddComponent<FlyingCoin>();

			// Move into the pool store, for cleanliness.
			lCoin.transform.parent = m_poolStore.transform;
			_pool.Add (inst);
		}
		_current = 0;

	}
	public void Spawn(Vector3 position, Vector3 direction){

		// Check to see if there is enough room in the pool for a new coin
		if (_current >= _pool.Count) {
			Debug.LogWarning ("Expanded the coin flying pool");
			for (int i = 0; i < 16; i++) {
				GameObject lCoin = Instantiate (m_coin, Vector3.zero, Quaternion.identity) as GameObject;
				lCoin.transform.localScale = Vector3.one * 0.6f;
				FlyingCoin inst = lCoin.AddComponent<FlyingCoin>();
				
				// Move into the pool store, for cleanliness.
				lCoin.transform.parent = m_poolStore.transform;
				_pool.Add (inst);
			} 
		}

		// There is enough room for a new coin, get the free one, spawn it and increment _current.
		_pool [_current].Spawn (position, direction);
		_current++;
	}

	/// <summary>
	/// Decrementing and writing the returned coin at the new _current keeps every in-flight coin
	/// below _current and the free one at the boundary; the slot's previous occupant is overwritten
	/// in the list.
	/// </summary>
	public void Pool(FlyingCoin node)
	{
		//Send the node back to the end of the pool - the node that is now free.
		_current--;
		_pool[_current] = node;
		
		// Move into the pool store, for cleanliness.
		node.m_cacheTransform.parent = m_poolStore.transform;
	}
}
