/*
 * Rebuilds the statistics list every time the panel is enabled. Old rows are destroyed, one
 * label/value row is instantiated per stat from User totals, and the grid and scroll view are
 * reset so the list starts at the top.
 */
using UnityEngine;

public class PlayerStats : FadeableMenu<PlayerStats>
{
#pragma warning disable 0649
	[SerializeField] LabelPair m_StatsLabelPrefab;
	[SerializeField] UIGrid m_LabelGrid;
#pragma warning restore 0649

	/// <summary>
	/// Found from the grid's parents on first enable and then kept.
	/// </summary>
	UIScrollView m_ScrollView;
	Vector3 m_InitPos;

	void OnEnable()
	{
		if(m_ScrollView == null)
		{
			m_ScrollView = m_LabelGrid.GetComponentInParent<UIScrollView>();
		}

		Generic.DestroyChildren(m_LabelGrid.gameObject);
		
		CreateStatLabelFor("LongestRun", LocalisationManager.Instance.GetLocalisation(LocalisationEnum.longest_run_distance), User.Instance.FurthestDistance.ToString());

		CreateStatLabelFor("TotalDistance", LocalisationManager.Instance.GetLocalisation(LocalisationEnum.distance_total), User.Instance.DistanceTotal.ToString());

		CreateStatLabelFor("CoinsCollected", LocalisationManager.Instance.GetLocalisation(LocalisationEnum.coins_collected), User.Instance.TotalGoldCollected.ToString());

		CreateStatLabelFor("TokensCollected", LocalisationManager.Instance.GetLocalisation(LocalisationEnum.tokens_collected), User.Instance.TotalMiderelTokensCollected.ToString());
		CreateStatLabelFor("RocketsCollected", LocalisationManager.Instance.GetLocalisation(LocalisationEnum.rockets_collected), User.Instance.RocketsCollected.ToString());
		CreateStatLabelFor("WheelPrizes", LocalisationManager.Instance.GetLocalisation(LocalisationEnum.prizes_won), User.Instance.WheelOfFortunePrizeTotal.ToString());

		CreateStatLabelFor("TrolleyCount", LocalisationManager.Instance.GetLocalisation(LocalisationEnum.trolleys_owned), User.Instance.GetTrolleyUnlockList("TrolleyBodyUnlocks").Count.ToString());

		// Splits PlayTime seconds into hours, minutes and seconds. For 3725 seconds: minutes 62,
		// seconds 5, hours 1, minutes 2, shown as "01:02:05"; hours past 99 print more than two
		// digits.
		int lSeconds = User.Instance.PlayTime;
		int lMinutes = Mathf.FloorToInt(lSeconds / 60f);
		lSeconds -= lMinutes * 60;
		int lHours = Mathf.FloorToInt(lMinutes / 60f);
		lMinutes -= lHours * 60;
		CreateStatLabelFor("TimePlayed", LocalisationManager.Instance.GetLocalisation(LocalisationEnum.time_spent), string.Format("{0:00}:{1:00}:{2:00}", lHours, lMinutes, lSeconds));
		CreateStatLabelFor("DeathTotal", LocalisationManager.Instance.GetLocalisation(LocalisationEnum.deaths), User.Instance.GetTotalDeaths().ToString());
		CreateStatLabelFor("DeathTrain", LocalisationManager.Instance.GetLocalisation(LocalisationEnum.death_by_train), User.Instance.GetDeathsOfType(DeathType.train).ToString());
		CreateStatLabelFor("DeathWall", LocalisationManager.Instance.GetLocalisation(LocalisationEnum.death_by_wall_hits), User.Instance.GetDeathsOfType(DeathType.wall).ToString());
		CreateStatLabelFor("DeathDynamite", LocalisationManager.Instance.GetLocalisation(LocalisationEnum.death_by_dynamite), User.Instance.GetDeathsOfType(DeathType.dynomite).ToString());
		CreateStatLabelFor("DeathObstacle", LocalisationManager.Instance.GetLocalisation(LocalisationEnum.death_by_obstacles), User.Instance.GetDeathsOfType(DeathType.obstacle).ToString());
		CreateStatLabelFor("OutOfEnergy", LocalisationManager.Instance.GetLocalisation(LocalisationEnum.out_of_energy_count), User.Instance.TotalTimeRunOutOfEnergry.ToString());
		

		// The grid layout is forced immediately after adding the rows, and then the scroll view
		// resets to fit the new content.
		m_LabelGrid.repositionNow = true;
		m_LabelGrid.Reposition();
		m_ScrollView.ResetPosition();
	}

	void OnDisable()
	{
		m_ScrollView.ResetPosition();
	}

	void CreateStatLabelFor(string lObjName, string lLabel, string lValue)
	{
		LabelPair lObject = Instantiate(m_StatsLabelPrefab);
		lObject.name = lObjName;
		m_LabelGrid.AddChild(lObject.transform);
		// Scale is forced back to one after the grid adopts the row.
		lObject.transform.localScale = Vector3.one;
		lObject.Init(lLabel, lValue);
	}
}
