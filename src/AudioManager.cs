/*
 * Central audio singleton: Start gives each source group an AudioSource array sized by its
 * simultaneous-sound limit and keeps a flat list of them for pausing. Sound effects go through the
 * serialized cues, indexed by AudioCueName. Music uses two looping sources: source one holds the
 * current track and source two the incoming one during a cross fade, after which they swap roles.
 * The class also holds the coin pitch that cues raise and LateUpdate resets, pause and resume of
 * playing sources, and two ways of filling cue samples with clips.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(AudioListener))]
public class AudioManager : SingletonMonoBehaviour<AudioManager>
{
	private const float CROSS_FADE_TIME = 1.5f;
	
	[SerializeField]
	private AudioSourceGroups	allGroups;
	
	[SerializeField]
	private AudioCue[] 			allCues;
	
	private AudioSource			m_MusicSourceOne;
	private AudioSource			m_MusicSourceTwo;
	
	private List<AudioSource>	m_PausedAudioSources;
	private List<AudioSource>	m_AllAudioSources;

	private float 				m_MaxVolume = 1f;
	
	private bool 				m_CrossFadeActive = false;
	
	public float 				m_CurrentCoinPitch = 1f;
	private float 				m_UntilResetPitch = 0f;
	
	void Start()
	{
		UpdateMaxVolume(false);
		
		m_AllAudioSources = new List<AudioSource>();
		
		for (int i=0; i<allGroups.m_AudioSourceGroups.Length; i++)
		{
			allGroups.m_AudioSourceGroups[i].m_Sources = new AudioSource[allGroups.m_AudioSourceGroups[i].m_MaxSimultaneousSounds];
			
			for (int j=0; j<allGroups.m_AudioSourceGroups[i].m_Sources.Length; j++)
			{
				AudioSource newSource = gameObject.AddComponent<AudioSource>();
				allGroups.m_AudioSourceGroups[i].m_Sources[j] = newSource;	
				m_AllAudioSources.Add(newSource);
			}
		}
		
		m_MusicSourceOne = gameObject.AddComponent<AudioSource>();
		m_MusicSourceOne.loop = true;
		
		m_MusicSourceTwo = gameObject.AddComponent<AudioSource>();
		m_MusicSourceTwo.loop = true;

		SelsaVan.AddFunction(-1, "Pause Music", delegate() {
			AudioManager.Instance.PauseAudio();
		});
		
		SelsaVan.AddFunction(-1, "Resume Music", delegate() {
			AudioManager.Instance.ResumeAudio();
		});
	}

	public void PlayCue(AudioCueName cueName, bool loop=false)
	{
		// Only the upper bound is checked; the enum value is the index into allCues, so the array
		// order must match AudioCueName.
		if ((int)cueName >= allCues.Length)
		{
			Debug.LogError("Invalid audio cue: " + cueName);
			return;
		}
		
		allCues[(int)cueName].Play(loop);
	}

	public void PlayCue(AudioCue cue, bool increasePitch) 
	{
		cue.Play(false, increasePitch);
	}

	public void CutCue(AudioCueName cueName)
	{
		allCues[(int)cueName].Stop();
	}
	
	public void CutAllCues()
	{
		for (int i=0; i<58; i++)
		{
			allCues[i].Stop();
		}
	}
	
	void PlaySceneMusic(AudioClip lTrack)
	{	
		UpdateMaxVolume(false);
		
		if ((m_CrossFadeActive == false && m_MusicSourceOne.clip == lTrack) || 
		    (m_CrossFadeActive == true  && m_MusicSourceTwo.clip == lTrack))
		{
			// Already cross fading to or already playing the track
			return;
		}

		if (m_CrossFadeActive)
		{
			// Already playing the track but fading from it
			StopAllCoroutines();
			// Stopping the coroutines leaves the incoming track part-way faded in (and halts any
			// other fade running here); swapping makes it the current source, so the new cross
			// fade fades it out from its present volume.
			_SwitchPrimarySecondary();
			m_CrossFadeActive = false;
		}

		// Source two is reused for the new track: it is stopped and starts silent so _CrossFade
		// can raise it to the music volume.
		m_MusicSourceTwo.Stop();
		m_MusicSourceTwo.volume = 0.0f;
		m_MusicSourceTwo.clip = lTrack;
		StartCoroutine("_CrossFade");
	}
	
	public void PlaySceneMusic(string lTrackName)
	{
		// Tracks are loaded from a Music folder in Resources; a name that finds no clip is ignored
		// without a log.
		AudioClip lTrack = Resources.Load<AudioClip>("Music/"+lTrackName);
		if(lTrack != null)
		{
			PlaySceneMusic(lTrack);
		}
	}
	
	public void CutMusic()
	{
		this.StartCoroutine(_FadeSource(m_MusicSourceOne, m_MusicSourceOne.volume, 0.0f, CROSS_FADE_TIME));
	}
	
	IEnumerator _CrossFade()
	{
		m_CrossFadeActive = true;
		
		StartCoroutine(_FadeSource(m_MusicSourceOne, m_MusicSourceOne.volume, 0.0f, CROSS_FADE_TIME));
		m_MusicSourceTwo.Play();
		StartCoroutine(_FadeSource(m_MusicSourceTwo, 0.0f, m_MaxVolume, CROSS_FADE_TIME));
		
		// Both fades last CROSS_FADE_TIME, so the swap comes as they finish, leaving the new track
		// as source one.
		yield return new WaitForSeconds(CROSS_FADE_TIME);
		
		_SwitchPrimarySecondary();
		
		m_CrossFadeActive = false;
	}
	
	void _SwitchPrimarySecondary()
	{
		m_MusicSourceOne.Stop();
		// Clearing the clip keeps the compare in PlaySceneMusic from matching the discarded track.
		m_MusicSourceOne.clip = null;
		AudioSource tempSource = m_MusicSourceOne;
		m_MusicSourceOne = m_MusicSourceTwo;
		m_MusicSourceTwo = tempSource;
	}
	
	IEnumerator _FadeSource(AudioSource source, float fromVolume, float toVolume, float overTime)
	{
		float t = 0.0f;
		
		// t/overTime is clamped so the last step lands on toVolume even when a frame overshoots,
		// e.g. t = 1.6 over 1.5 gives 1.
		while(t < overTime)
		{
			t += Time.deltaTime;
			source.volume = Mathf.Lerp(fromVolume, toVolume, Mathf.Clamp01(t/overTime));
			yield return null;
		}
	}
	
	/// <summary>
	/// m_MaxVolume is the cross-fade target; passing true also snaps any playing music source
	/// straight to it, even one mid fade.
	/// </summary>
	public void UpdateMaxVolume(bool lApplyToActiveSources)
	{
		m_MaxVolume = SettingsMenu.MusicVolume;

		if(lApplyToActiveSources == true)
		{
			if(m_MusicSourceOne != null && m_MusicSourceOne.isPlaying)
			{
				m_MusicSourceOne.volume = m_MaxVolume;
			}
			
			if(m_MusicSourceTwo != null && m_MusicSourceTwo.isPlaying)
			{
				m_MusicSourceTwo.volume = m_MaxVolume;
			}
		}
	}
	
	public void FadeMusic()
	{
		if(m_MusicSourceOne != null && m_MusicSourceOne.isPlaying)
		{
			StartCoroutine(_FadeSource(m_MusicSourceOne, m_MusicSourceOne.volume, 0.0f, CROSS_FADE_TIME));
		}
		
		if(m_MusicSourceTwo != null && m_MusicSourceTwo.isPlaying)
		{
			StartCoroutine(_FadeSource(m_MusicSourceTwo, m_MusicSourceTwo.volume, 0.0f, CROSS_FADE_TIME));
		}
	}
	
	void LateUpdate()
	{
		// Counts down the one second set by IncreasePitch; at zero the coin pitch falls back to 1.
		if(m_UntilResetPitch > 0.0f)
		{
			m_UntilResetPitch -= Time.deltaTime;
			if(m_UntilResetPitch <= 0.0f)
			{
				m_UntilResetPitch = 0.0f;
				m_CurrentCoinPitch = 1.0f;
			}
		}
	}
	
	public void IncreasePitch()
	{
		// The victory pose is tried on the first raise of a run and on every raise once the cap of
		// 2 is hit, which takes about 100 raises of 0.01.
		if (AudioManager.Instance.m_CurrentCoinPitch == 1.0f)
		{
			PlayerController.Instance.TryVictoryPose();
		}
		AudioManager.Instance.m_CurrentCoinPitch += 0.01f;
		if (AudioManager.Instance.m_CurrentCoinPitch > 2.0f)
		{
			AudioManager.Instance.m_CurrentCoinPitch = 2.0f;
			PlayerController.Instance.TryVictoryPose();
		}
		m_UntilResetPitch = 1f;
	}
	
	public void PauseAudio()
	{
		// Keeps the earlier list, so a second pause without a resume adds to the sources paused
		// before.
		if(m_PausedAudioSources == null) m_PausedAudioSources = new List<AudioSource>();

		// The two music sources are not in m_AllAudioSources, so they are collected separately.
		if(m_MusicSourceOne.isPlaying)
		{
			m_PausedAudioSources.Add(m_MusicSourceOne);
			m_MusicSourceOne.Pause();
		}

		if(m_MusicSourceTwo.isPlaying)
		{
			m_PausedAudioSources.Add(m_MusicSourceTwo);
			m_MusicSourceTwo.Pause();
		}

		for(int i = 0; i < m_AllAudioSources.Count; ++i)
		{
			if(m_AllAudioSources[i].isPlaying)
			{
				m_AllAudioSources[i].Pause();
				m_PausedAudioSources.Add(m_AllAudioSources[i]);
			}
		}
	}

	public void ResumeAudio()
	{
		if(m_PausedAudioSources != null)
		{
			for(int i = 0; i < m_PausedAudioSources.Count; ++i)
			{
				m_PausedAudioSources[i].UnPause();
			}

			m_PausedAudioSources.Clear();
		}
	}

	public IEnumerator LoadCueSourcesFromBundle(System.Action<float> lProgressCallback = null)
	{
		for(int i = 0; i < allCues.Length; i++)
		{
			if(lProgressCallback != null)
			{
				// Reported before each cue loads, so progress never reaches 1; with 4 cues the
				// values are 0, 0.25, 0.5 and 0.75.
				lProgressCallback((float)i / (float)allCues.Length);
			}

			for(int j = 0; j < allCues[i].m_Samples.Length; j++)
			{
				Sample lSample = allCues[i].m_Samples[j];
				
				// A direct file name takes precedence; only samples without one load per-language
				// clips, each awaited in turn.
				if(string.IsNullOrEmpty(lSample.m_FileName) == false)
				{
					yield return StartCoroutine(FFBundleManager.Instance.LoadBundledAsset<AudioClip>("audio", lSample.m_FileName, delegate(Object lObj) 
					                             { lSample.m_File = lObj as AudioClip; }));
				}
				else if(lSample.m_FileLangNames.Length > 0)
				{
					lSample.m_FileLang = new AudioClip[lSample.m_FileLangNames.Length];
					for(int k = 0; k < lSample.m_FileLangNames.Length; k++)
					{										
						yield return StartCoroutine(FFBundleManager.Instance.LoadBundledAsset<AudioClip>("audio", lSample.m_FileLangNames[k], delegate(Object lObj) 
						                             { lSample.m_FileLang[k] = lObj as AudioClip; }));
					}
				}
			}
		}
	}

	[ContextMenu("Load From Resources")]
	public void AndroidLoadFromResources()
	{
		for(int i = 0; i < allCues.Length; i++)
		{
			for(int j = 0; j < allCues[i].m_Samples.Length; j++)
			{
				Sample lSample = allCues[i].m_Samples[j];
				
				if(string.IsNullOrEmpty(lSample.m_FileName) == false)
				{								
					// Falls back to the Speaks subfolder when the clip is not directly under
					// Sounds.
					lSample.m_File = Resources.Load<AudioClip>("Sounds/"+lSample.m_FileName);
					if(lSample.m_File == null)
					{
						lSample.m_File = Resources.Load<AudioClip>("Sounds/Speaks/"+lSample.m_FileName);
					}
				}
				else if(lSample.m_FileLangNames.Length > 0)
				{
					lSample.m_FileLang = new AudioClip[lSample.m_FileLangNames.Length];
					for(int k = 0; k < lSample.m_FileLangNames.Length; k++)
					{
						lSample.m_FileLang[k] = Resources.Load<AudioClip>("Sounds/Speaks/"+lSample.m_FileLangNames[k]);	
					}
				}
			}
		}
	}
}
