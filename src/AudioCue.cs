/*
 * Plays one randomly chosen sample of the cue on an idle source from its source group. If every
 * source is busy and the group allows interruption, it plays on the source furthest through its
 * clip. SetSourceAndPlay picks the sample's direct clip or its language clip and scales volume by
 * a static sound-effect volume that Play refreshes from SettingsMenu on each call. It sets pitch
 * either randomly or from AudioManager's running coin pitch. _isPlaying is set only by looped
 * plays and cleared by Stop, so a looping cue cannot start twice until stopped.
 */
using UnityEngine;

[System.Serializable]
public class AudioCue : ScriptableObject
{
	public string				m_name;
	public AudioSourceGroup 	m_AudioSourceGroup;
	public Sample[] 			m_Samples;

	/// <summary>
	/// True only from a looped play until Stop; one-shot plays never set it.
	/// </summary>
	private bool				_isPlaying = false;
	/// <summary>
	/// Static, so a refresh from any cue's Play applies to every cue.
	/// </summary>
	private static float		m_SfxMaxVolume;
	
	// Play returns a length of time, or NaN if could not start
	public float Play(bool loop=false, bool increasePitch=false, LanguageEnum lang=LanguageEnum.en)
	{
		UpdateMaxVolume();

		if(_isPlaying && loop)
		{
			return float.NaN;
		}

		int randomIndex = Random.Range (0,m_Samples.Length);
		bool couldPlay = false;
		int interruptSourceIndex = 0;
		float furthestPlaySource = 0f;
		for (int i=0; i<m_AudioSourceGroup.m_Sources.Length; i++)
		{
			if (!m_AudioSourceGroup.m_Sources[i].isPlaying)
			{
				float length = SetSourceAndPlay(i, randomIndex, loop, increasePitch);
				couldPlay = true;
				return length;
			}
			else
			{
				// Fraction of the clip already played, e.g. 3 s into a 4 s clip gives 0.75; the
				// busy source with the highest fraction becomes the one interrupted.
				float remainingNormalized = m_AudioSourceGroup.m_Sources[i].time / m_AudioSourceGroup.m_Sources[i].clip.length;
				if (remainingNormalized > furthestPlaySource)
				{
					interruptSourceIndex = i;
					furthestPlaySource = remainingNormalized;
				}
			}
		}

		if (!couldPlay && m_AudioSourceGroup.m_SoundsAreInterruptible)
		{
			return SetSourceAndPlay(interruptSourceIndex, randomIndex, loop, increasePitch);
		}

		return float.NaN;
	}

	public float GetLength()
	{
		// Picks its own random sample, so with several samples the length can differ from the clip
		// a following Play chooses.
		int randomIndex = Random.Range(0, m_Samples.Length);
		AudioClip clip = m_Samples[randomIndex].m_File;
		if(clip == null)
		{
			clip = m_Samples[randomIndex].GetLang(GameController.CurrentLocale);
		}
		
		return clip.length;
	}
	
	public void Stop()
	{
		for (int i = 0; i<m_AudioSourceGroup.m_Sources.Length; i++)
		{
			if (m_AudioSourceGroup.m_Sources[i].isPlaying)
			{
				for (int j = 0; j < m_Samples.Length; j++)
				{
					// Sources playing one of this cue's direct clips, or the clip chosen
					// for the current language, are stopped.
					if (m_AudioSourceGroup.m_Sources[i].clip == m_Samples[j].m_File
						|| (m_Samples[j].m_File == null && m_AudioSourceGroup.m_Sources[i].clip == m_Samples[j].GetLang(GameController.CurrentLocale)))
					{
						m_AudioSourceGroup.m_Sources[i].Stop();
					}
				}
			}
		}
		_isPlaying = false;
	}

	private float SetSourceAndPlay(int sourceIndex, int sampleIndex, bool loop, bool increasePitch)
	{
		AudioClip clip = m_Samples[sampleIndex].m_File;
		if(clip == null)
		{
			clip = m_Samples[sampleIndex].GetLang(GameController.CurrentLocale);
		}

		m_AudioSourceGroup.m_Sources[sourceIndex].clip = clip;
		m_AudioSourceGroup.m_Sources[sourceIndex].volume = m_Samples[sampleIndex].m_Volume * m_SfxMaxVolume;
		m_AudioSourceGroup.m_Sources[sourceIndex].loop = loop;
		
		if (increasePitch)
		{
			m_AudioSourceGroup.m_Sources[sourceIndex].pitch = AudioManager.Instance.m_CurrentCoinPitch;
			AudioManager.Instance.IncreasePitch();
		}
		else
		{
			m_AudioSourceGroup.m_Sources[sourceIndex].pitch = Random.Range(m_Samples[sampleIndex].m_MinPitch, m_Samples[sampleIndex].m_MaxPitch);
		}

		m_AudioSourceGroup.m_Sources[sourceIndex].Play();

		if (loop)
		{
			_isPlaying = true;
		}

		return clip.length;
	}

	public static void UpdateMaxVolume()
	{
		m_SfxMaxVolume = SettingsMenu.SFXVolume;
	}
}
