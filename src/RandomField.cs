/*
 * Picks an object pool at random, with odds that depend on a challenge level. Each entry's weight
 * is scaled by a Gaussian of the level around that entry's mean, and Get then walks the running
 * total to a random point.
 */
using System.Collections.Generic;
using UnityEngine;

public class RandomField
{
	private List<Entry>	m_Entries;

	public RandomField()
	{
		m_Entries = new List<Entry>();
	}

	public void Add(MiderelObjectPool lPool, float lWeight, float lMean, float lVariance)
	{
        // Removing first keeps at most one entry per pool, so re-adding a pool replaces its
        // settings.
        Remove(lPool);
		m_Entries.Add(new Entry() { pool = lPool, mean = lMean, weight = lWeight, variance = lVariance });
	}

    public void Remove(MiderelObjectPool lPool)
    {
        for (int i = 0; i < m_Entries.Count; i++)
        {
            if(m_Entries[i].pool == lPool)
            {
                m_Entries.RemoveAt(i);
                break;
            }
        }
    }

	public MiderelObjectPool Get(float lChallengeLevel)
	{
		float totalEntryValue = _CalculateChanceValues(lChallengeLevel);

		float random = UnityEngine.Random.Range(0f, totalEntryValue);

		float accumulatedValue = 0f;

		for (int i = 0; i < m_Entries.Count; i++)
		{
			accumulatedValue += m_Entries[i].value;

			// An empty list gives a total of 0 and the loop never runs, so null is returned.
			if (accumulatedValue > random)
			{
				return m_Entries[i].pool;
			}
		}

		return null;
	}

	private float _CalculateChanceValues(float lChallengeLevel)
	{
		float totalEntryValue = 0f;

		float maxNormal = 0f;

		for (int i = 0; i < m_Entries.Count; i++)
		{
			maxNormal = NormalDistribution(0f, 0f, m_Entries[i].variance);

			// Dividing by the peak density leaves weight * exp(-(level-mean)^2 / (2*variance^2)).
			// For example, weight 2, mean 5 and variance 1 at level 6 give about 2 * 0.607 = 1.21.
			m_Entries[i].value = NormalDistribution(lChallengeLevel, m_Entries[i].mean, m_Entries[i].variance) / maxNormal * m_Entries[i].weight;
	
			totalEntryValue += m_Entries[i].value;
		}

		return totalEntryValue;
	}

	private float NormalDistribution(float lX, float lMean, float lVariance)
	{
		return (1f / Mathf.Sqrt(2 * Mathf.PI * lVariance * lVariance)) * Mathf.Exp(-((lX- lMean) * (lX - lMean)) / (2f * lVariance * lVariance));
	}

	private class Entry
	{
		public MiderelObjectPool	pool;
		public float			weight;
		public float			mean;
		public float			variance;
		public float			value;
	}
}
