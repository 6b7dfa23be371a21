/*
 * Runs one pooled track object that can act as a plain pickup or obstacle, as a train that slides
 * along a curve to meet the player, or as an enemy trolley that chases the player. Init builds the
 * child visuals from the MiderelGameObject data and leaves the object inactive.
 * SetMovingTowardsMiderel starts the _TrainUpdate coroutine, while SetMovingWithMiderel stores
 * enemy state with children hidden until ActivateEnemy starts _TrolleyUpdate. TestCollide,
 * DoesCollideWithPlayer and DoesCollideWithEnemy share sphere, height-mask and rule checks, and
 * HitByPlayer, HitByEnemy and RammedByPlayer apply the results. Pool clears per-use flags and
 * pushes the object back into the pool that created it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using StoreItems = EvneDor.MiderelTrollRace.StoreItems;

public class MiderelObjectRuntime : MonoBehaviour
{ 
	/// <summary>
	/// Its only effect here is that HitByPlayer triggers the splash effect when it is set.
	/// </summary>
	bool m_IsPuddle;

	public bool IsPuddle {
		get {
			return m_IsPuddle;
		}
		set {
			m_IsPuddle = value;
		}
	}

	public MiderelGameObject p_MiderelGameObject = null;
	/// <summary>
	/// Pool that receives this object again in Pool(); set once by Init.
	/// </summary>
	MiderelObjectPool p_OwnerPool = null;

	public GameObject m_Obj = null;
	public Transform m_TransformCache = null;

	/// <summary>
	/// Magnet state for PullToPlayer: whether a pull has started, where it started, and the
	/// countdown from 1 to 0 that drives the interpolation.
	/// </summary>
	bool _moveTowards = false;
	Vector3 _startPos = default(Vector3);
	float _magnetTime = 0f;

	/// <summary>
	/// Lane side compared with the player's tilt in DoesCollideWithPlayer; reset to middle by Init
	/// and Pool.
	/// </summary>
	Side m_SideValue = Side.middle;

	public string m_animation = null;

    public string m_text = null;

	/// <summary>
	/// Returns the raw configured radius; unlike the collision tests, it does not substitute
	/// Constants.DefaultCollisionRadius when that value is zero.
	/// </summary>
	public float radius {
		get {
			return p_MiderelGameObject.m_CollisionRadius;
		}
	}

	/// <summary>
	/// Train spawn point; a valid value marks this object as a train in _DoesCollideCommon and
	/// HitByPlayer.
	/// </summary>
	SceneTraveler m_MeetingPointTraveller = default(SceneTraveler);
	/// <summary>
	/// The meeting point projected onto the primary curve, compared each frame with the player's
	/// primary projection.
	/// </summary>
	SceneTraveler m_ProjectedMeeting = default(SceneTraveler);

	/// <summary>
	/// Traveller that actually carries the object's position, for trains (copied from the meeting
	/// point each frame) and for enemies.
	/// </summary>
	SceneTraveler m_ChangingTraveller = default(SceneTraveler);

	/// <summary>
	/// Enemy hit points and the number of coins dropped when a ram brings health to exactly zero.
	/// </summary>
	int m_Health;
	int m_Gold;

	void OnDisable()
	{
		// Halts the train, trolley and delayed-retire coroutines, which are started by name,
		// whenever the object is deactivated.
		StopAllCoroutines();
	}

	public void Init(MiderelGameObject miderelGameObject, MiderelObjectPool ownerPool)
	{
		p_MiderelGameObject = miderelGameObject;
		p_OwnerPool = ownerPool;

		m_SideValue = Side.middle;
		// Objects stay inactive after setup until a spawner uses them.
		transform.gameObject.SetActive(false);

		name = p_MiderelGameObject.name;

		m_Obj = gameObject;
		m_TransformCache = transform;

		// The model, when there is one, is the first child created, so sprite children come after
		// it; UpdateOrientation and the remove_sprite step in HitByPlayer rely on that order.
		if(p_MiderelGameObject.m_Model)
		{
			GameObject lObject = Instantiate(p_MiderelGameObject.m_Model) as GameObject;
			lObject.name = "model";
			lObject.transform.parent = this.transform;
		}

		for(int i = 0; i < p_MiderelGameObject.m_BillboardSprites.Length; i++)
		{
			BillboardSprite billboard = p_MiderelGameObject.m_BillboardSprites[i];

			GameObject sprite = Instantiate(billboard.m_AnimPrefab) as GameObject;
			sprite.name = billboard.m_name;
			sprite.transform.parent = m_TransformCache;

			// Sprite scale is the configured scale times 1.6, so m_Scale 0.5 gives a uniform local
			// scale of 0.8.
			sprite.transform.localScale = new Vector3(billboard.m_Scale, billboard.m_Scale, billboard.m_Scale) * 1.6f;

			if(billboard.m_RandomRotation > 0)
			{
				// Any positive m_RandomRotation spins the sprite to a random angle around its
				// local forward axis.
				Quaternion randomRot = Quaternion.AngleAxis(Random.Range(0.0f, 360.0f), Vector3.forward);
				sprite.transform.localRotation = randomRot;
			}
				
			sprite.transform.localPosition = billboard.m_Offset;
		}

		_moveTowards = false;
	}


	public void SetTiltValue(Side lSide)
	{
		m_SideValue = lSide;
	}

	public void SetMovingTowardsMiderel(SceneTraveler lTraveller)
	{
		//determine projected meeting point on current curve, then start trying to cast object to that point moving along curve
		m_MeetingPointTraveller = lTraveller;
		// Cleared so that no enemy traveller from an earlier use remains; _TrainUpdate fills it
		// from the meeting point.
		m_ChangingTraveller = default(SceneTraveler);

		m_ProjectedMeeting = m_MeetingPointTraveller.ProjectOntoPrimaryCurve();

		// The train only runs when both the meeting point and its projection are valid; otherwise
		// it warns and deactivates at once.
		if(m_ProjectedMeeting.IsValid && m_MeetingPointTraveller.IsValid)
		{
			this.StartCoroutine ("_TrainUpdate");
		}
		else
		{
			Debug.LogWarning ("Failed to establish valid meeting point and projected meeting point.");
			m_Obj.SetActive (false);
		}
	}

	public void SetMovingWithMiderel(SceneTraveler lTraveller, int lHealth, int lGold )
	{
		m_ChangingTraveller = lTraveller;
		m_Health = lHealth;
		m_Gold = lGold;

		// An invalid traveller deactivates the enemy straight away; a valid one keeps the object
		// active but with its visuals hidden until ActivateEnemy.
		if(!m_ChangingTraveller.IsValid)
		{
			this.gameObject.SetActive( false );
		}
		else
		{
			this.SetChildrenVisible( false );
		}

		// Set on both paths, so the enemy gizmo and the hide-on-Pool step apply even when the
		// object was deactivated above.
		m_IsCroco = true;
	}

	public void OnDrawGizmos()
	{
		// Trains draw a line from spawn to projected meeting point with a cube at the projection;
		// enemies draw three nested spheres at their position.
		if(m_ProjectedMeeting.IsValid && m_MeetingPointTraveller.IsValid)
		{
			Gizmos.color = Color.white;
			Gizmos.DrawLine( m_MeetingPointTraveller.position, m_ProjectedMeeting.position );
			Gizmos.DrawCube( m_ProjectedMeeting.position, Vector3.one * 0.5f );

			Gizmos.color = Color.magenta;
			Gizmos.DrawWireSphere( m_MeetingPointTraveller.position, 1.5f );
		}

		if(m_IsCroco)
		{
			Gizmos.color = Color.white;
			Gizmos.DrawWireSphere( this.transform.position, 0.5f );

			Gizmos.color = Color.yellow;
			Gizmos.DrawWireSphere( this.transform.position, 0.4f );

			Gizmos.color = Color.blue;
			Gizmos.DrawWireSphere( this.transform.position, 0.3f );
		}
	}


	/// <summary>
	/// Tracks whether _TrainUpdate has hidden the children, so HideChildren is only called when
	/// visibility changes.
	/// </summary>
	bool m_Hidden = false;

	void SetChildrenVisible(bool lVisible)
	{
		for( int i = 0; i < m_TransformCache.childCount; ++i )
		{
			m_TransformCache.GetChild(i).gameObject.SetActive(lVisible);
		}
	}

	bool m_IsCroco = false;
	public void ActivateEnemy()
	{
		// Steps the enemy 15 units back along its traveller before first placement, then faces it
		// down the negative tangent.
		m_ChangingTraveller.Advance(-15f);
		m_TransformCache.position = m_ChangingTraveller.position;
		m_TransformCache.rotation = Quaternion.LookRotation( -m_ChangingTraveller.tangent );
		SetChildrenVisible( true );
		this.StartCoroutine( "_TrolleyUpdate" );

		UpdateOrientation();
	}

	private void UpdateOrientation()
	{
        // Puts the player into the enemy's local space; a positive x mirrors the sprite with x
        // scale -1, otherwise it is set to 1. The sprite is child 0 when there is only one child
        // and child 1 when a model occupies child 0.
        Vector3 playerPositionInsideCroco = m_TransformCache.InverseTransformPoint(PlayerController.Instance.playerTraveller.position);
        if (playerPositionInsideCroco.x > 0)
		{
            if (m_TransformCache.childCount == 1)
            {
                m_TransformCache.GetChild(0).transform.localScale = new Vector3(-1, 1, 1);
            }
            else
            {
                m_TransformCache.GetChild(1).transform.localScale = new Vector3(-1, 1, 1);
            }
		}
		else
		{
            if (m_TransformCache.childCount == 1)
            {
                m_TransformCache.GetChild(0).transform.localScale = new Vector3(1, 1, 1);
            }
            else
            {
                m_TransformCache.GetChild(1).transform.localScale = new Vector3(1, 1, 1);
            }
		}
	}

	public void KillTrolley()
	{
		this.StartCoroutine ("_DelayedRetire");
	}

	public void DestroyEnemy()
	{
		EnemyTrolleyHelper.RetireActive( this );
	}

	public bool IsEnemyOnMapPiece(MapPiece lMap)
	{
		// Used to find enemies on a given map piece by comparing the traveller's current piece.
		return (m_ChangingTraveller.current == lMap);
	}


	IEnumerator _TrolleyUpdate()
	{
		// Runs until health drops to zero; _DelayedRetire sets health to zero, which also ends
		// this loop.
		while( m_Health > 0 )
		{
			// The enemy is retired when it has left the map or the player's speed modifier is
			// above 1.
			if( m_ChangingTraveller.current == null || PlayerController.Instance.currentState.speedMod > 1.0f )
			{ 
				EnemyTrolleyHelper.RetireActive( this );
			}
			else
			{
				// NaN means that no scan point has been found yet; the loop keeps the scan point
				// with the smallest absolute signed distance within 100 units, and a NaN result
				// never replaces a found distance.
				float delta = float.NaN;
				float tempDelta = 0.0f;

				for( int i = 0; i < PlayerController.Instance.m_planeScanPoints.Count; ++i)
				{
					tempDelta = m_ChangingTraveller.DistanceBetween( PlayerController.Instance.m_planeScanPoints[i], 100f );

					if(float.IsNaN(delta) || Mathf.Abs(tempDelta) < Mathf.Abs(delta))
					{
						delta = tempDelta;
					}
				}

				if(!float.IsNaN( delta ))
				{
					// The speed boost grows with the gap, clamped by Lerp: |delta| 0 gives 1.1x
					// trolley speed, 2.5 gives 1.425x, and 5 or more gives 1.75x. The step is then
					// capped at |delta| so the enemy never passes the scan point.
					float maxMove = TrolleyState.Speed * Time.deltaTime * Mathf.Lerp( 1.1f, 1.75f, Mathf.Abs( delta ) / 5f );
					float moveDelta = Mathf.Min( maxMove, Mathf.Abs(delta)) ;

					// The sign of delta chooses the direction of travel along the curve.
					if(delta > 0.0f)
					{
						m_ChangingTraveller.Advance( moveDelta );
					}
					else
					{
						m_ChangingTraveller.Advance( -moveDelta );
					}

					if(m_ChangingTraveller.IsValid)
					{
						m_TransformCache.position = m_ChangingTraveller.position;

						m_TransformCache.rotation = Quaternion.LookRotation( -m_ChangingTraveller.tangent );
						UpdateOrientation();
					}
				}

				// Lets objects on the current map piece react to this enemy, through HitByEnemy.
				m_ChangingTraveller.current.CollideObjectsAgainstEnemy( this );

				//collide with crocos
				MiderelObjectRuntime lEnemy = EnemyTrolleyHelper.CollidingWithOtherEnemy( this );

				// Two enemies touching both retire at once; break stops the chase so it cannot run
				// after the retire begins.
				if(lEnemy != null )
				{
					Debug.LogWarning ("Croco Death by Croco");
					this.StartCoroutine ("_DelayedRetire");
					break;
				}

				else if(PlayerController.Instance.CurrentJumpState != PlayerController.JumpState.RammingLeft
						&& PlayerController.Instance.CurrentJumpState != PlayerController.JumpState.RammingRight
						&& PlayerController.Instance.CurrentJumpState != PlayerController.JumpState.Return)				
				{
					//player rams
					Sphere collider = new Sphere( m_TransformCache.position, Constants.CrocoCollisionRadius );
					// Outside the ramming and return jump states, a player sphere inside the enemy
					// sphere destroys the enemy: ram sound and effect here, then a second effect
					// and sound from _DelayedRetire.
					if( collider.Contains( new Sphere( PlayerController.Instance.playerTraveller.position, Constants.PlayerCollisionRadius ) ) )
					{
						PlayerController.Instance._audioRam.Play(false, false, LanguageEnum.en);
						GameObject lObject = Instantiate( (GameObject)p_MiderelGameObject.m_EndEffect,
						                                 Transform_FindInChildren.FindInChildren( m_TransformCache, "EffectAnchor" ).position, Billboard.s_Direction ) as GameObject;

						float lScale = p_MiderelGameObject.m_EndEffectScale;
						lObject.transform.localScale = Vector3.one * lScale;
						lObject.transform.parent = this.m_TransformCache;	


						this.StartCoroutine ("_DelayedRetire");
						break;
					}
				}
			}

			// One loop pass per frame.
			yield return null;
		}
	}

	public IEnumerator _DelayedRetire()
	{
		// Spawns the end effect at the EffectAnchor child, parented to the enemy so it moves with
		// it during the delay.
		GameObject lObject = Instantiate( (GameObject)p_MiderelGameObject.m_EndEffect,
		                                 Transform_FindInChildren.FindInChildren( m_TransformCache, "EffectAnchor" ).position, Billboard.s_Direction ) as GameObject;
		float lScale = p_MiderelGameObject.m_EndEffectScale;
		lObject.transform.localScale = Vector3.one * lScale;
		lObject.transform.parent = this.m_TransformCache;	

		PlayerController.Instance._audioRamDestroy.Play(false, false, LanguageEnum.en);

		// Zeroing health stops _TrolleyUpdate and keeps RammedByPlayer's equality test from firing
		// again.
		m_Health = 0;
		// Half a second lets the effect and sound play before the object is handed back.
		yield return new WaitForSeconds( 0.5f );

		EnemyTrolleyHelper.RetireActive( this );
	}

	public void RammedByPlayer()
	{
		// Health is decremented before the test, so only the ram that makes it exactly zero kills:
		// health 2 gives one hit effect and then death on the second ram.
		if((--m_Health) == 0)
		{
			if(m_Gold > 0)
			{
				// Coins appear 2 units above the enemy and fly backwards along its forward axis at
				// trolley speed, one per point of stored gold.
				Vector3 point = m_TransformCache.position + (m_TransformCache.up * 2.0f);
				Vector3 velocity = (m_TransformCache.forward * -TrolleyState.Speed);

				for(int i = 0; i < m_Gold; ++i)
				{
					FlyingCoinManager.Instance.Spawn( point, velocity );
				}
			}

			User.Instance.IncrementSetting("enemies_rammed", 1);

			this.StartCoroutine ("_DelayedRetire");
		}
		else
		{
			GameObject lObject = Instantiate( (GameObject)p_MiderelGameObject.m_EndEffect,
                                             Transform_FindInChildren.FindInChildren( m_TransformCache, "EffectAnchor" ).position, Billboard.s_Direction ) as GameObject;
			float lScale = p_MiderelGameObject.m_EndEffectScale;
			lObject.transform.localScale = Vector3.one * lScale;
			lObject.transform.parent = m_TransformCache;	

			PlayerController.Instance._audioRam.Play(false, false, LanguageEnum.en);
		}

		// The tutorial response fires on every ram, fatal or not.
		if(Generator.Instance.onTutorial)
		{
			PlayerController.Instance.TutorialRamResponse();
		}
	}

	public bool IsObstructingSpawn(SceneTraveler lTarget)
	{
		// A non-NaN distance means the target lies within the obstruction distance along this
		// enemy's track.
		return !float.IsNaN( m_ChangingTraveller.DistanceBetween( lTarget, Constants.EnemySpawnObstructionDistance ) );
	}

	IEnumerator _TrainUpdate()
	{
		while( true )
		{
			if(PlayerController.Instance.PrimaryProjection.IsValid && m_ProjectedMeeting.IsValid)
			{
				// Signed distance along the curve from the player's projection to the projected
				// meeting point, searched up to 400 units; NaN means out of range.
				float delta = PlayerController.Instance.PrimaryProjection.DistanceBetween( m_ProjectedMeeting, 400f );

				if(!float.IsNaN( delta ))
				{
					// The train is placed by copying the meeting point and advancing it by that
					// distance, so a delta of 30 puts it 30 units along from the meeting point and
					// a delta of 0 puts it exactly on it.
					m_ChangingTraveller = m_MeetingPointTraveller;
					m_ChangingTraveller.Advance( delta );

					if(m_ChangingTraveller.IsValid)
					{
						
						if(m_Hidden)
						{
							// HideChildren is called with true when the train becomes visible
							// again and with false when hiding it.
							Generic.HideChildren( m_TransformCache, true );
							m_Hidden = false;
						}

						m_TransformCache.position = m_ChangingTraveller.position;
						m_TransformCache.rotation = Quaternion.LookRotation( -m_ChangingTraveller.tangent );

						// The incoming sound plays once per use, when the gap is between 0 and
						// TrainHootDistance and the train shares the player's track.
						if(!m_PlayedIncoming && delta <= Constants.TrainHootDistance && delta >= 0 && m_MeetingPointTraveller.OnSameTrack(PlayerController.Instance.playerTraveller))
						{
							m_PlayedIncoming = true;
							AudioManager.Instance.PlayCue( p_MiderelGameObject.m_EndSound, false );
						}
					}
					else if(!m_Hidden)
					{
						Generic.HideChildren( m_TransformCache, false );
						m_Hidden = true;
					}
				}
				else if(!m_Hidden)
				{
					Generic.HideChildren( m_TransformCache, false );
					m_Hidden = true;
				}
			}
			yield return null;
		}
	}

	public void PullToPlayer(Vector3 playerPoint)
	{
		if (!_moveTowards) 
		{
			// The first call records the start point; each later call moves toward the current
			// player point.
			_magnetTime = 1f;
			_moveTowards = true;
            _startPos = m_TransformCache.position;
		}

        // Counting down 5 per second brings t from 0 to 1 in 0.2 seconds; the clamp holds t at 1
        // afterwards.
        _magnetTime -= Time.deltaTime * 5f;

        _magnetTime = Mathf.Clamp(_magnetTime, 0.0f, float.MaxValue);
		float t = 1f - _magnetTime;

		m_TransformCache.position = Vector3.Lerp(_startPos, playerPoint, t);
	}

	bool m_PlayedIncoming = false;

	public void Pool()
	{
		// Enemies hide their children before returning to the pool, matching SetMovingWithMiderel
		// hiding them until ActivateEnemy.
		if(m_IsCroco)
		{
			SetChildrenVisible( false );
		}

		m_SideValue = Side.middle;
		// Flags are cleared after the push, still within the same call.
		p_OwnerPool.Push( this );
		_moveTowards = false;
		_hadBeenHit = false;
		m_PlayedIncoming = false;
	}	

	public bool TestCollide(Sphere collider, int heightMask)
	{
		// A zero configured radius falls back to the default; a hit needs full sphere containment
		// and at least one shared height-mask bit.
		Sphere collidee = new Sphere( m_TransformCache.position, p_MiderelGameObject.m_CollisionRadius == 0 ? Constants.DefaultCollisionRadius : p_MiderelGameObject.m_CollisionRadius );

		if(collider.Contains( collidee ) && (heightMask & p_MiderelGameObject.m_HeightMask) > 0)
        {
			return true;
		}
		
		return false;
	}

	public bool DoesCollideWithPlayer(Sphere lCollider, int lHeightMask, bool lNonDamageOnly)
	{
		if(!_DoesCollideCommon( lCollider, lHeightMask, lNonDamageOnly ))
		{
			return false;
		}

		// An object on the left is ignored while the player tilts right and the reverse; middle
		// objects and a middle tilt never block.
		if((m_SideValue == Side.left && PlayerController.Instance.CurrentTiltSetting == Side.right)
		   || (m_SideValue == Side.right && PlayerController.Instance.CurrentTiltSetting == Side.left))
		{
			return false;
		}

		return true;
	}

	public bool DoesCollideWithEnemy(Sphere lCollider)
	{
		TrackObject lRules = p_MiderelGameObject.m_ObjectRules;

		// Objects without rules, or with enemy events disabled, never react to enemies.
		if(lRules == null || lRules.m_EnemyEvent == EnemyEvent.disable)
		{
			return false;
		}

		//outside the on-projected checks - only considers valid (graphical) trolley position
		if(!_DoesCollideCommon( lCollider, 7, false ))
		{
			return false;
		}

		return true;
	}


	bool _DoesCollideCommon(Sphere lCollider, int lHeightMask, bool lNonDamageOnly)
	{
		// Inactive objects never collide.
		if(!m_Obj.activeInHierarchy)
		{
			return false;
		}

		Sphere collidee = new Sphere( m_TransformCache.position, p_MiderelGameObject.m_CollisionRadius == 0 ? Constants.DefaultCollisionRadius : p_MiderelGameObject.m_CollisionRadius );

		if(!lCollider.Contains( collidee ))
		{
			return false;
		}

		TrackObject lRules = p_MiderelGameObject.m_ObjectRules;

		// When only non-damaging objects are wanted, objects that hurt on pickup are rejected.
		if(lRules != null && lRules.m_HurtsOnPickup && lNonDamageOnly)
		{
			return false;
		}

		//reject when height does not align

		if((lHeightMask & p_MiderelGameObject.m_HeightMask) <= 0)
		{
			return false;
		}

		//reject when on training and X > meet position

		if(m_MeetingPointTraveller.IsValid)
		{
			// For trains, the collider centre is taken into the train's local space, and a
			// sideways offset over 2 units (for example x = 2.5) is rejected.
			if(Mathf.Abs( m_TransformCache.InverseTransformPoint( lCollider.m_Position ).x ) > 2.0f)
			{
				return false;
			}
		}

		return true;
	}

	bool _hadBeenHit = false;

	public void HitByPlayer()
	{
		// A hit is handled at most once per use; Pool clears the flag.
		if(_hadBeenHit)
		{
			return;
		}

		_hadBeenHit = true;

		if (m_animation != null)
		{
			PlayerController.Instance.TutorialCollide(m_animation);
		}

        if (m_text != null)
        {
            PlayerController.Instance.TutorialMessage(m_text);
        }

		bool lDoesIncrementPitch = false;

        TrackObject rules = p_MiderelGameObject.m_ObjectRules;

        if ((bool)rules)
        {
            int gold = rules.m_Gold;

            if (gold > 0)
            {
                // The upgrade multiplier applies only to rewards above 2 and is floored: 5 gold
                // with a value of 1.5 gives 7.
                if (gold > 2)
                {
                    StoreItems.GoldSacksUpgrade goldSacksUpgrade = User.Instance.GetCurrentUpgrade<StoreItems.GoldSacksUpgrade>();

                    if (goldSacksUpgrade != null)
                    {
                        gold = Mathf.FloorToInt((float)(gold * goldSacksUpgrade.Value));
                    }
                }

                PlayerController.Instance.AddGold(gold);
				PlayerController.Instance.PlayGoldEffect ();
            }

            if (rules.m_CollectEvent == CollectEvent.remove_sprite)
            {
                // Starts at index 1, so child 0 (the model, when present) stays visible while the
                // later children are hidden.
                for (int i = 1; i < m_TransformCache.childCount; ++i)
                {
                    m_TransformCache.GetChild(i).gameObject.SetActive(false);
                }
            }        


            if (rules.m_HurtsOnPickup)
            {
                // Trains use the train hit response; every other harmful object uses the normal
                // hit.
                if (m_MeetingPointTraveller.IsValid)
                {
                    PlayerController.Instance.TakeHitTrain(p_MiderelGameObject.m_deathType);					
                }
                else
                {
                    PlayerController.Instance.TakeHit(p_MiderelGameObject.m_deathType);
                }
            }

            lDoesIncrementPitch = rules.m_IncreasePitch;
        }

        // The end sound plays only for objects with neither a meeting-point nor an enemy
        // traveller; trains use it as their incoming sound instead.
        if ((bool)p_MiderelGameObject.m_EndSound && !m_MeetingPointTraveller.IsValid && !m_ChangingTraveller.IsValid)
        {
            AudioManager.Instance.PlayCue(p_MiderelGameObject.m_EndSound, lDoesIncrementPitch);
        }

        if (p_MiderelGameObject.m_EndEffect)
        {
            // The player-placed effect is parented to the player's effect transform; any other
            // placement stays free at the object's position, and both use 1.5 times the configured
            // scale.
            if (p_MiderelGameObject.m_EndEffectPlacement == EndEffectPlacement.player)
            {
                GameObject lObject = Instantiate(p_MiderelGameObject.m_EndEffect,
                                             PlayerController.Instance.getEffectPosition, Billboard.s_Direction) as GameObject;

                float lScale = p_MiderelGameObject.m_EndEffectScale * 1.5f;
                lObject.transform.localScale = new Vector3(lScale, lScale, lScale);
                lObject.transform.parent = PlayerController.Instance.getEffectTransform;
            }
            else
            {
                GameObject lObject = Instantiate(p_MiderelGameObject.m_EndEffect,
                                            m_TransformCache.position, Billboard.s_Direction) as GameObject;

                float lScale = p_MiderelGameObject.m_EndEffectScale * 1.5f;
                lObject.transform.localScale = new Vector3(lScale, lScale, lScale);
            }
        }

		if (m_IsPuddle)
		{
			InGameSplashEffect.Trigger ();
		}

		// A wall death type also calls TakeHitWall, on top of any hit applied above.
		if(p_MiderelGameObject.m_deathType == DeathType.wall)
		{
			PlayerController.Instance.TakeHitWall();
		}
			
	}


	//if enemy has valid miderel object object rule / enemy event, this may be fired (may also have passed with a unrecognized object / unknown trolley object interaction (wrong layer / no rule)
	public void HitByEnemy(MiderelObjectRuntime lEnemy, MapPiece lMapPiece, int trackObjIndex )
	{
		//cannot access pickup as a method because it involves transfer
        TrackObject rules = p_MiderelGameObject.m_ObjectRules;

        // Disabled or missing rules do nothing; pickup is accepted but has no effect here.
        if (rules != null && rules.m_EnemyEvent != EnemyEvent.disable)
        {
            switch (rules.m_EnemyEvent)
            {
                case EnemyEvent.destroy:
                case EnemyEvent.destroy_enemy:

                    if ((bool)p_MiderelGameObject.m_EndSound && !m_MeetingPointTraveller.IsValid && !m_ChangingTraveller.IsValid)
                    {
                        AudioManager.Instance.PlayCue(p_MiderelGameObject.m_EndSound, false);
                    }

                    if (p_MiderelGameObject.m_EndEffect)
                    {
                        if (p_MiderelGameObject.m_EndEffectPlacement == EndEffectPlacement.player)
                        {
                            // In both placements the effect spawns at the enemy's first child;
                            // only the player-placed effect is parented to the enemy.
                            GameObject lObject = Instantiate(p_MiderelGameObject.m_EndEffect,
                                                             lEnemy.m_TransformCache.GetChild(0).position,
                                                         Billboard.s_Direction) as GameObject;

                            float lScale = p_MiderelGameObject.m_EndEffectScale * 1.5f;
                            lObject.transform.localScale = Vector3.one * lScale;
                            lObject.transform.parent = lEnemy.m_TransformCache;
                        }
                        else
                        {
                            GameObject lObject = Instantiate(p_MiderelGameObject.m_EndEffect,
                                                             lEnemy.m_TransformCache.GetChild(0).position,
                                                         Billboard.s_Direction) as GameObject;

                            float lScale = p_MiderelGameObject.m_EndEffectScale * 1.5f;
                            lObject.transform.localScale = Vector3.one * lScale;
                        }
                    }

                    // Only destroy_enemy kills the trolley; destroy merely plays the end feedback.
                    if (rules.m_EnemyEvent == EnemyEvent.destroy_enemy)
                    {
                        Debug.LogWarning("Croco Death by Object: " + this.name);
                        lEnemy.KillTrolley();
                    }

                    break;

                case EnemyEvent.pickup:
                    break;
            }
        }
    }
}
