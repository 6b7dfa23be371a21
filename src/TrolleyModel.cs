using UnityEngine;

public class TrolleyModel : MonoBehaviour
{
	private Transform m_Transform;
	public new Transform transform
	{
		get
		{
			if(m_Transform == null)
			{
				m_Transform = GetComponent<Transform>();
			}
			return m_Transform;
		}
	}

	[SerializeField] private TrolleyConfiguration m_TrolleyConfig;
	public TrolleyConfiguration TrolleyConfig { get { return m_TrolleyConfig; } }

	[SerializeField] private GameObject[] m_AlwaysOnList;



	/// <summary>
	/// A config set in the inspector wins over the saved one. With no user instance and no config,
	/// UpdateConfig gets a null config.
	/// </summary>
	void Start()
	{
		// If we don't have a trolley config passed to us, try and set a default.
		if(m_TrolleyConfig == null && User.Instance != null)
		{
			m_TrolleyConfig = User.Instance.LoadTrolleyConfig();
		}
		UpdateConfig();
	}

	// Check if the config has changed. In which case, update the trolley model to match it.
	void Update()
	{
		// Polls every frame, so setting any part on the config is enough to rebuild the model.
		if(m_TrolleyConfig.Modified)
		{
			UpdateConfig();
		}
	}

	public void UpdateConfig()
	{
		m_TrolleyConfig.Apply(transform);
		if(m_AlwaysOnList != null)
		{
			// Runs after Apply because Apply hides every child, and these objects must stay
			// visible.
			for(int i = 0; i < m_AlwaysOnList.Length; i++)
			{
				m_AlwaysOnList[i].SetActive(true);
			}
		}
	}

	public void ReloadCachedConfig()
	{
		m_TrolleyConfig = User.Instance.LoadTrolleyConfig();
		UpdateConfig();
	}

	public void DestroyUnused()
	{
		// Uses the cached field, which stays null until the transform property has been read once,
		// for example by UpdateConfig.
		m_TrolleyConfig.DestroyUnused(m_Transform);
	}

}
