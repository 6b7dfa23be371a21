/*
 * Shows an online ranked leaderboard. InitMenu caches rank names once and clears the list, then
 * shows one of three states: an offline error, a Facebook login prompt, or a loading indicator
 * while GetLeaderboard requests the "Distance" board. On success, GetLeaderboard orders ranks by
 * ascending RankIndex and each rank's entries by descending score. It hands the result to the
 * ranked _PopulateDisplay, which writes a heading, score rows and a spacer per rank, or an error
 * label. LoginPressed runs the same request after a successful login.
 */
using UnityEngine;
using EvneDor.Store;
using EvneDor.Store.Core;
using EvneDor.Leaderboards.Standard;
using EvneDor.Leaderboards.Ranked;
using System.Collections.Generic;


public class Leaderboards : PurchaseMenuBase<Leaderboards>
{
	public const string LEADERBOARD_KEY = "Distance";

    [SerializeField] GameObject 		m_LoadingIndicator;

	[SerializeField] GameObject			m_LoginDisplay;

	[SerializeField] GameObject			m_ErrorDisplay;

	[SerializeField] SelectableListItem	m_Spacer;

	[SerializeField] UILabel			m_ErrorLabel;

	public const string NONAME_DISPLAY = "??????";
	
	/// <summary>
	/// Static, so the localised names are built on the first InitMenu and reused by later openings.
	/// </summary>
	static string[] m_RankNames;
	
	/// <summary>
	/// Initializes the menu.
	/// </summary>
	protected override void InitMenu()
	{
		// ranks
		if(m_RankNames == null)
		{
			// Positions 0 to 3 hold the first four heading names in order; later ranks get a
			// numbered heading instead.
			m_RankNames = new string[4];
			m_RankNames[0] = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Platinum);;
			m_RankNames[1] = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Gold);;
			m_RankNames[2] = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Silver);;
			m_RankNames[3] = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Bronze);;
		}

		// clear the display
		m_ListDisplay.ClearList();
		
		// default error state display
		m_ErrorDisplay.SetActive(false);

		//cant Connect to the internets!
		if(Application.internetReachability == NetworkReachability.NotReachable)
    	{
			m_LoginDisplay.SetActive(false);
			m_LoadingIndicator.SetActive(false);
			
			m_ErrorDisplay.SetActive(true);
			m_ErrorLabel.text = string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.OnlineGeneric),SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Leaderboards));
		}
		else
		{
			if(FB.IsLoggedIn)
			{
				_GenerateLeaderboardDisplay();			
			}
			else
			{
				m_ErrorDisplay.SetActive(false);
				m_LoadingIndicator.SetActive(false);
				m_LoginDisplay.SetActive(true);
			}
		}
	}
	
	void _GenerateLeaderboardDisplay()
	{
		m_ErrorDisplay.SetActive(false);
		m_LoginDisplay.SetActive(false);
		m_LoadingIndicator.SetActive(true);
		
		// get and populate the leader boards
		GetLeaderboard(_PopulateDisplay);
	}
	
	private void _PopulateDisplay(List<LeaderboardEntry> lEntries)
	{
		m_LoadingIndicator.SetActive(false);
		
		if(lEntries != null)
		{
			// we no have error
			m_ErrorDisplay.SetActive(false);
			lEntries.Sort((LeaderboardEntry lEntryA, LeaderboardEntry lEntryB)=>{
				// Comparing B to A sorts by descending score: 50, 80, 20 becomes 80, 50, 20.
				return lEntryB.Score.CompareTo(lEntryA.Score);
			});
		
			LeaderboardItem lNewEntry = null;
		
			for(int i = 0; i < lEntries.Count; i++)
			{
				// create the entry
				lNewEntry = m_ListDisplay.CreateItemDisplay(m_ItemTemplate) as LeaderboardItem;
		
				// initialize it as a score
				lNewEntry.InitAsScore(lEntries[i].User == null ? NONAME_DISPLAY : lEntries[i].User.DisplayName,lEntries[i].Score.ToString(),lEntries[i].IsMe,lEntries[i].User == null ? null : lEntries[i].User.ImageUrl);											
			}
			
			m_ListDisplay.RefreshDisplay();
		}
		else
		{
			// show the error, reply was empty or null
			m_ErrorDisplay.SetActive(true);	
			m_ErrorLabel.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Error_Leaderboards);
		}
		
	}
	
	private void _PopulateDisplay(GetRankedLeaderboardResponse lRankedResponse)
	{
		m_LoadingIndicator.SetActive(false);
		
		// A response with an empty Ranks array is treated the same as a failed request.
		if(lRankedResponse != null && lRankedResponse.Ranks != null && lRankedResponse.Ranks.Length > 0)
		{
			// we no have error
			m_ErrorDisplay.SetActive(false);
			
			// the heading
			LeaderboardItem lNewEntry = null;
			
			for(int i = 0; i < lRankedResponse.Ranks.Length; i++)
			{
				// create the heading
				lNewEntry = m_ListDisplay.CreateItemDisplay(m_ItemTemplate) as LeaderboardItem;
				
				// initialize it as a heading
				lNewEntry.InitAsHeading(i < m_RankNames.Length ? m_RankNames[i] : string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Rank_X),i + 1));
				
				// go through the entries
				for(int e = 0; e < lRankedResponse.Ranks[i].Entries.Length; e++)
				{
					LeaderboardEntry lNewScore = lRankedResponse.Ranks[i].Entries[e];
					
					// create the entry
					lNewEntry = m_ListDisplay.CreateItemDisplay(m_ItemTemplate) as LeaderboardItem;
					
					// initialize it as a score
					lNewEntry.InitAsScore(lNewScore.User == null ? NONAME_DISPLAY : lNewScore.User.DisplayName,lNewScore.Score.ToString(),lNewScore.IsMe,lNewScore.User == null ? null : lNewScore.User.ImageUrl);
				}
				
				// A spacer follows every rank, including the last one.
				m_ListDisplay.CreateItemDisplay(m_Spacer);
			}
			
			m_ListDisplay.RefreshDisplay();
		}
		else
		{
			// show the error, reply was empty or null
			m_ErrorDisplay.SetActive(true);	
			m_ErrorLabel.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Error_Leaderboards);
		}
	}
	
	public void LoginPressed()
	{
		m_LoadingIndicator.SetActive(true);
		m_LoginDisplay.SetActive(false);
		
			
		// On failure the login prompt returns and the error text from the login manager is shown
		// in a popup.
		SingletonMonoBehaviour<FacebookLoginManager>.Instance.Login((bool lSuccess, string lError)=>{
			if(lSuccess)
			{
				_GenerateLeaderboardDisplay();
			}
			else
			{
				m_LoadingIndicator.SetActive(false);
				m_LoginDisplay.SetActive(true);
				
				// oh no
				MessagePopup.ShowMessage(
					SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.menu_store_error),
					lError,
					SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.menu_store_ok),
					null
				);
			}
		}
		);
	}

    /// <summary>
    /// Submits the high score for the run.
    /// </summary>
	public static void SubmitLeaderboardScore(int lScore)
	{
        SubmitScore lSubmit = new SubmitScore();
        lSubmit.Ascending = false;
        lSubmit.LeaderboardKey = LEADERBOARD_KEY;
        lSubmit.Score = lScore;

        // Fire-and-forget: no completion callback is attached, so errors are not reported here.
        SingletonMonoBehaviour<GameController>.Instance.SelnoRelter.Send(lSubmit);
	}
	

	
	/// <summary>
	/// Gets the leaderboard.
	/// </summary>
	/// <param name='lCallback'>
	/// Returns the list of leaderboard entries.
	/// </param>
	private static void GetLeaderboard(System.Action<GetRankedLeaderboardResponse> lCallback)
	{
        GetRankedLeaderboard lRequest = new GetRankedLeaderboard();
		lRequest.LeaderboardKey = LEADERBOARD_KEY;
		lRequest.UserBuffer = 6;
		lRequest.Ascending = false;
		
		
		lRequest.selnorelRequestCompleteCallback = (EvneDor.SelnoRelRequest lResponse) =>
		{
			if(lResponse.selnorelError != null)
			{
				Debug.Log("There was error: " + lResponse.selnorelError.message);	
				// Any request error reaches the display as null, which shows the leaderboard error
				// label.
				lCallback(null);
			}
			else
			{
		       // On success the response is expected to be a GetRankedLeaderboardResponse; when it
		       // carries Ranks, each rank's Entries are assumed non-null by the sorting below.
		       GetRankedLeaderboardResponse lRankedResponse = lResponse.selnorelResponse as GetRankedLeaderboardResponse;
				
				if(lRankedResponse != null && lRankedResponse.Ranks != null)
				{
					// After this sort, the rank with the smallest RankIndex comes first and so
					// receives the first cached rank name.
					lRankedResponse.Ranks = DescendingBubbleSortByRankID(lRankedResponse.Ranks);
					
					for(int i = 0; i < lRankedResponse.Ranks.Length; i++)
					{
						lRankedResponse.Ranks[i].Entries = DescendingBubbleSortByResultValue(lRankedResponse.Ranks[i].Entries);
					}
				}
				
				lCallback(lRankedResponse);
			}
		};	

		SingletonMonoBehaviour<GameController>.Instance.SelnoRelter.Send(lRequest);
	}
	
	/// <summary>
	/// Bubble sorts in place and returns the same array, repeating passes until one makes no swap.
	/// Equal scores are never swapped, so their order is kept. For example, [3,7,5] becomes
	/// [7,3,5], then [7,5,3]; the second pass makes no swap and the loop ends.
	/// </summary>
	public static LeaderboardEntry[] DescendingBubbleSortByResultValue(LeaderboardEntry[] entries) {
        bool swap = true;
        while (swap) {
            swap = false;
            for (int i = 0; i < entries.Length - 1; i++) {
                if (entries[i].Score < entries[i + 1].Score) {
                    swap = true;
                    LeaderboardEntry temp = entries[i];
                    entries[i] = entries[i + 1];
                    entries[i + 1] = temp;
                }
            }
        }
			
		return entries;
	}
	
		/// <summary>
		/// Swaps when the left RankIndex is greater, so the result is ascending by RankIndex:
		/// [2,0,1] becomes [0,2,1], then [0,1,2]. Arrays of length 0 or 1 are returned unchanged.
		/// </summary>
		public static LeaderboardRank[] DescendingBubbleSortByRankID(LeaderboardRank[] data) {
        bool swap = true;
        while (swap) {
            swap = false;
            for (int i = 0; i < data.Length - 1; i++) {
                if (data[i].RankIndex > data[i + 1].RankIndex) {
                    swap = true;
                    LeaderboardRank temp = data[i];
                    data[i] = data[i + 1];
                    data[i + 1] = temp;
                }
            }
        }
			
		return data;
	}
}
