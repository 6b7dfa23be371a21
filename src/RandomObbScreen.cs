/*
 * Loading screen for a download: shows a randomly picked background image and a progress slider,
 * reachable through a static Instance that is set only while the object exists.
 */
using UnityEngine;

public class RandomObbScreen : MonoBehaviour 
{

#pragma warning disable 0649
	[SerializeField]UITexture m_DownloadTexture;
	[SerializeField]Texture2D[] m_DownloadImages;
	[SerializeField]UISlider m_Progress;
	[SerializeField]UIAtlas m_Atlas;
#pragma warning restore 0649

	public static RandomObbScreen Instance
	{
		get;
		private set;
	}

	float m_InitWidth;

	FFDownloader.DownloadStatus m_PrevState;
	FFDownloader.DownloadStatus m_CurrState;

	void Awake()
	{
		Instance = this;
		// Chooses uniformly among the images; integer Range excludes the upper bound, so every
		// index is valid.
		if (m_DownloadTexture != null && m_DownloadImages.Length > 0)
		{
			m_DownloadTexture.mainTexture = m_DownloadImages[Random.Range(0, m_DownloadImages.Length)];
		}
	}

	void OnDestroy()
	{
		Instance = null;
	}

	public void SetProgress(float lProgress)
	{
		m_Progress.value = lProgress;
	}

	/// <summary>
	/// Remembers the previous and current status, and reaches the switch only when the status
	/// changes.
	/// </summary>
	public void SetState(FFDownloader.DownloadStatus lState)
	{
		m_PrevState = m_CurrState;
		m_CurrState = lState;

		if(lState != m_PrevState)
		{
			switch(m_CurrState)
			{
			case FFDownloader.DownloadStatus.STATUS_SUCCESSFUL:
				break;
			case FFDownloader.DownloadStatus.STATUS_FAILED:
				break;
			case FFDownloader.DownloadStatus.STATUS_UNKNOWN:
				break;
			case FFDownloader.DownloadStatus.STATUS_PAUSED:
				break;
			case FFDownloader.DownloadStatus.STATUS_PENDING:
				break;
			case FFDownloader.DownloadStatus.STATUS_RUNNING:
				break;
			}
		}
	}
}
