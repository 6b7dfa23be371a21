/*
 * Places a marker on the track at the user's furthest distance when that point lies under 600
 * units ahead of the player, and hides it otherwise. Update projects the player's traveller onto
 * the primary curve and advances it by the gap.
 */
using UnityEngine;

public class HighScoreMarker : SingletonMonoBehaviour<HighScoreMarker>
{
	[SerializeField]private GameObject m_VisibleMarker;
	[SerializeField]private Texture2D m_SpriteTexture;
	[SerializeField]private SpriteRenderer m_SpriteRenderer;

	SceneTraveler m_ProjectedTraveller;
	bool m_Generated;

	public override void Awake()
	{
		if(SingletonMonoBehaviour<HighScoreMarker>.Instance == null)
		{
			base.Awake();
			
			// A later instance skips both base setup and this deactivation.
			m_GameObject.SetActive(false);
		}
	}
	
	public void ReHide()
	{
		if(m_VisibleMarker.activeInHierarchy)
		{
			m_VisibleMarker.SetActive(false);
		}
	}

	void Update()
	{
		// While the tutorial shows or the player is missing or disabled, the marker keeps its last
		// state.
		if(!SettingsMenu.ShowTutorial && SingletonMonoBehaviour<PlayerController>.Instance != null && SingletonMonoBehaviour<PlayerController>.Instance.enabled)
		{
			float lPlayerPosition = SingletonMonoBehaviour<PlayerController>.Instance.distance;
			float lPosition = SingletonMonoBehaviour<User>.Instance.FurthestDistance - lPlayerPosition;
			
			// E.g. furthest 1500 and player 1000 give 500, so the marker is placed; zero or less
			// means the record is already passed.
			if(lPosition > 0f && lPosition < 600f)
			{
				m_ProjectedTraveller = SingletonMonoBehaviour<PlayerController>.Instance.playerTraveller.ProjectOntoPrimaryCurve();
				m_ProjectedTraveller.Advance(lPosition);
				
				if(m_ProjectedTraveller.IsValid)
				{
					m_Transform.position = m_ProjectedTraveller.position;
					m_Transform.rotation = m_ProjectedTraveller.rotation;

					if(!m_VisibleMarker.activeInHierarchy)
					{
						m_VisibleMarker.SetActive(true);
					}
				}
				else if(m_VisibleMarker.activeInHierarchy)
				{
					m_VisibleMarker.SetActive(false);
				}
			}
			else if(m_VisibleMarker.activeInHierarchy)
			{
				m_VisibleMarker.SetActive(false);
			}
		}
	}
}
