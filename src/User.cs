/*
 * Keeps the player's persistent profile as named settings through the inherited GetSetting,
 * SetSetting, IncrementSetting, DecrementSetting and HasSetting calls. Each setting is keyed
 * either by one of the constants below or by a prefix followed by a name. Gold, tokens, run
 * statistics, unlocks, upgrades, trolley parts and one-off purchases are each read and written
 * through small accessors. The daily challenge spans three token flags, a day index and a stored
 * start time: CollectDailyToken sets the flags and pays out once all three are set, while
 * GetCurrentDailyStartPoint advances or resets the cycle through ResetDaily. Start unlocks the
 * default trolley parts, and the first Update registers two SelsaVan functions and runs
 * DailyChallenge.InitDailyCheck, which resuming the app repeats.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using EvneDor;
using EvneDor.MiniJSON;
using EvneDor.MiderelTrollRace.StoreItems;
using UnityEngine;

public class User : UserBase<User>
{
    public const string MUSIC_VOLUME_KEY = "MusicVolume";
    public const string SFX_VOLUME_KEY = "SFXVolume";
    public const string TUTORIAL_KEY = "ShowTutorial";

    /// <summary>
    /// Three flags for the current day, one per DailyChallenge token type; CollectDailyToken sets
    /// them and ResetDaily clears all three.
    /// </summary>
    public const string HAS_DAILY_RIT = "CollectedDailyRit";
    public const string HAS_DAILY_RAT = "CollectedDailyRat";
    public const string HAS_DAILY_RUT = "CollectedDailyRut";

    public const string WITCH_HUNT_TOKEN = "WitchHuntToken";

    /// <summary>
    /// WHEEL_TOKEN is the spendable count and WHEEL_TOKEN_TOTAL a lifetime count; collecting raises
    /// both, while UseWheelOfFortuneToken lowers only the spendable one.
    /// </summary>
    public const string WHEEL_TOKEN = "WheelOfFortuneToken";
    public const string WHEEL_TOKEN_TOTAL = "WheelOfFortuneTokenTotal";

    public const string WHEEL_PRIZE_TOTAL = "WheelOfFortunePrizesTotal";

    public const string ENERGY_EMPTY_TOTAL = "RunOutOfEnergyTotal";

    public const string TOTAL_ROCKETS_COLLECTED = "RocketPickupTotal";

    public const string PICKED_UP_TUTORIAL_HELMET = "PickedUpTutorialHelmet";

    /// <summary>
    /// Holds the start of the current daily cycle as text in DAILY_TIME_FORMAT, while
    /// CURRENT_DAILY_INDEX holds the day within the cycle, which GetCurrentDailyStartPoint keeps
    /// between 0 and 4.
    /// </summary>
    public const string CURRENT_DAILY = "CurrentDailyStart";
    public const string COMPLETED_DAILY = "DidCompleteDaily_"; // Postfix is day index
    public const string CURRENT_DAILY_INDEX = "DailyIndex";
    public const string DAILY_TOKENS_KIDS = "UseRitRatRutTokens";
    /// <summary>
    /// Writing and parsing both use this pattern with the invariant culture, so changing it makes
    /// DateTime.ParseExact throw FormatException on start times already stored.
    /// </summary>
    public const string DAILY_TIME_FORMAT = "dd/MM/yyyy HH:mm:ss";

    public const string CURRENT_RUN_DISTANCE = "distance";
    public const string DISTANCE_TOTAL = "distance_total";
    public const string DISTANCE_HIGHEST = "distance_highest";

    public const string CURRENT_RUN_GOLD = "coins_collected";
    public const string GOLD_COLLECTED_TOTAL = "coins_collected_total";

    public const string TWO_WHEEL_DISTANCE = "two_wheels_distance";
    public const string NO_DAMAGE_DISTANCE = "no_damage_distance";

    public const string JACKPOT_WON = "won_jackpot";

    public const string TIME_PLAYED = "TotalSecondsPlayed";

    public const string ALL_UPGRADES_UNLOCKED = "UnlockedAllUpgrades";
    /// <summary>
    /// Prefix keys are completed by appending a name, giving one setting per upgrade, character or
    /// world.
    /// </summary>
    public const string UPGRADE_MAXED_PREFIX = "UpgradeMaxed_";

    public const string CHARCTER_UNLOCK_PREFIX = "UnlockedCharacter_";
    public const string WORLD_UNLOCK_PREFIX = "UnlockedWorld_";

    public const string CURRENT_CHARACTER = "ActiveCharacter";
    public const string CURRENT_TROLLEY_BODY = "ActiveTrolleyBody";
    public const string CURRENT_TROLLEY_WHEELS = "ActiveTrolleyWheels";
    public const string CURRENT_TROLLEY_REAR = "ActiveTrolleyRear";
    public const string CURRENT_TROLLEY_ACCESSORY = "ActiveTrolleyAccessory";

    #region Refunds

    /// <summary>
    /// Gold added up by the LogMoneyFor...Refund methods and paid out, then zeroed, by the matching
    /// RefundGoldFrom...Purchase method.
    /// </summary>
    public const string UPGRADE_REFUNDABLE = "RefundableUpgradeGold";
    public const string WORLDS_REFUNDABLE = "RefundableWorldsGold";
    public const string CHARACTERS_REFUNDABLE = "RefundableCharactersGold";

    #endregion

    #region Purchases

    /// <summary>
    /// Completed with a type's Name, so counts and one-off flags are kept per runtime type, not per
    /// instance.
    /// </summary>
    public const string UTILITY_COUNT_PREFIX = "Utility_Count_";
    public const string ONE_OFF_PREFIX = "OneOff_";

    #endregion

    #region UnlockedTrolley

    public const string TROLLEY_BODY_UNLOCKS = "TrolleyBodyUnlocks";
    public const string TROLLEY_WHEELS_UNLOCKS = "TrolleyWheelsUnlocks";
    public const string TROLLEY_REAR_UNLOCKS = "TrolleyRearUnlocks";
    public const string TROLLEY_ACCESSORY_UNLOCKS = "TrolleyAccessoryUnlocks";

    #endregion

    public const string DEATHS_TOTAL = "DeathsTotal";
    public const string DEATHS_BY_OBSTACLE = "DeathsByObstacle";
    public const string DEATHS_BY_WALL = "DeathsByWall";
    public const string DEATHS_BY_DYNAMITE = "DeathsByDynamite";
    public const string DEATHS_BY_TRAIN = "DeathsByTrain";

    public const string REACHED_ELDORADO = "reached_eldorado";
    public const string ENEMIES_RAMMED = "enemies_rammed";

    public const string FIRST_APP_RUN = "FirstAppRun";

    public const string GOLD = "Gold";

    /// <summary>
    /// Set on the first Update; until then OnApplicationPause does nothing.
    /// </summary>
    bool m_IsInitialized;
    #region General Methods

    void Start()
    {
        _CommonStart();
    }

    void _CommonStart()
    {
        // Calls the TrolleyConfiguration unlock methods for the default part of each kind on every
        // Start, before RecoverData.
        TrolleyConfiguration.UnlockBody("default1");
        TrolleyConfiguration.UnlockWheel("default");
        TrolleyConfiguration.UnlockRear("default");
        TrolleyConfiguration.UnlockAccessory("default");

        RecoverData();
    }

    public void RecoverData()
    {
        // Only logs; nothing is recovered here.
        Debug.Log("Ignoring call to RecoverData, this is an iOS feature only.");
    }

    void Update()
    {
        // Runs once, on the first frame rather than in Start, and sets the flag that also lets
        // OnApplicationPause act.
        if (!m_IsInitialized)
        {
            m_IsInitialized = true;
            // Each registered entry pairs a label with a lambda: the first adds 10000 gold, the
            // second collects one wheel token, which also raises the lifetime total.
            SelsaVan.AddFunction(1, "Give Gold (10k)", () => { AddGold(10000); });
            SelsaVan.AddFunction(-1, "Give WoF Token", () => { CollectWheelOfFortuneToken(); });

            DailyChallenge.InitDailyCheck();
        }
    }

    void OnApplicationPause(bool lPaused)
    {
        // Acts only on resume (lPaused false) and only after the first Update, so a pause event
        // before initialisation is ignored.
        if (!lPaused && m_IsInitialized)
        {
            DailyChallenge.InitDailyCheck();

            // The open DailyChallenge panel is refreshed after the recheck so its display matches
            // the new state.
            if (UIController.Instance != null && UIController.Instance.PanelIsOpen("DailyChallenge"))
            {
                DailyChallenge.Instance.RefreshDisplay();
            }
        }
    }

    #endregion

    #region Gold

    public int CurrentGold
    {
        get
        {
            int gold = 0;
            GetSetting(GOLD, out gold);
            return gold;
        }
    }

    public void AddGold(int lAmount)
    {
        IncrementSetting(GOLD, lAmount);
    }

    /// <summary>
    /// Checks the balance before subtracting: with 100 gold, TrySpendGold(150) returns false and
    /// leaves 100, while TrySpendGold(60) returns true and leaves 40.
    /// </summary>
    public bool TrySpendGold(int lAmount)
    {
        if (CurrentGold >= lAmount)
        {
            DecrementSetting(GOLD, lAmount);
            return true;
        }
        return false;
    }
    #endregion // Gold

    #region Tokens/Daily Challenge

    public void CollectWitchToken()
    {
        IncrementSetting(WITCH_HUNT_TOKEN, 1);
    }

    public int NumWitchTokens
    {
        get
        {
            int tokens = 0;
            GetSetting(WITCH_HUNT_TOKEN, out tokens);
            return tokens;
        }
    }

    #region Wheel of Fortune
    /// <summary>
    /// Raises both the spendable count and the lifetime total by one.
    /// </summary>
    public void CollectWheelOfFortuneToken()
    {
        IncrementSetting(WHEEL_TOKEN_TOTAL, 1);
        IncrementSetting(WHEEL_TOKEN, 1);
    }

    public void UseWheelOfFortuneToken()
    {
        DecrementSetting(WHEEL_TOKEN, 1);
    }

    public int NumWheelOfFortuneTokens
    {
        get
        {
            int tokens = 0;
            GetSetting(WHEEL_TOKEN, out tokens);
            return tokens;
        }
    }

    /// <summary>
    /// Reads the lifetime wheel token total, not the spendable count.
    /// </summary>
    public int TotalMiderelTokensCollected
    {
        get
        {
            int tokens = 0;
            GetSetting(WHEEL_TOKEN_TOTAL, out tokens);
            return tokens;
        }
    }

    #endregion

    public bool UsingCarIcons
    {
        get
        {
            bool tokens = false;
            GetSetting(DAILY_TOKENS_KIDS, out tokens);
            return true;
        }
    }

    /// <summary>
    /// Any value other than Rit or Rat, Rut included, reads the Rut flag; CollectDailyToken maps
    /// types the same way, so the two stay in step.
    /// </summary>
    public bool HasCollectedToken(DailyChallenge.TokenType lToken)
    {
        bool hasToken = false;

        switch (lToken)
        {
            case DailyChallenge.TokenType.Rit:
                GetSetting(HAS_DAILY_RIT, out hasToken);
                break;
            case DailyChallenge.TokenType.Rat:
                GetSetting(HAS_DAILY_RAT, out hasToken);
                break;
            default:
                GetSetting(HAS_DAILY_RUT, out hasToken);
                break;
        }

        return hasToken;
    }

    /// <summary>
    /// Sets the flag for the given token. Once all three flags are set, it marks the current day
    /// index complete and awards the prize text read from localisation key daily_challenge_prize
    /// plus the one-based day. For example, index 2 reads daily_challenge_prize3. That text goes
    /// through int.Parse, so non-numeric text throws. Finally it logs an analytics event.
    /// </summary>
    public void CollectDailyToken(DailyChallenge.TokenType lToken)
    {
        // Mark the challenge for the progres. 
        switch (lToken)
        {
            case DailyChallenge.TokenType.Rit:
                SetSetting(HAS_DAILY_RIT, true);
                break;
            case DailyChallenge.TokenType.Rat:
                SetSetting(HAS_DAILY_RAT, true);
                break;
            default:
                SetSetting(HAS_DAILY_RUT, true);
                break;
        }

        // If all three challenges are complete...
        if (HasCollectedToken(DailyChallenge.TokenType.Rit) && HasCollectedToken(DailyChallenge.TokenType.Rat) && HasCollectedToken(DailyChallenge.TokenType.Rut))
        {
            // Mark the daily challenge stage as complete.
            SetSetting(COMPLETED_DAILY + CurrentDailyIndex().ToString(), true);

            // Award the player their gold. 
            AddGold(int.Parse(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation("daily_challenge_prize" + (CurrentDailyIndex()+1).ToString())));

            // Log the analytics key.
            string lAnalyticsKey = "Daily Challenge Complete";
            // The event carries the day as one-based text, so index 0 is logged as "1".
            Dictionary<string, string> lInfoObject = new Dictionary<string, string>();
            lInfoObject.Add("Daily Index", (User.Instance.CurrentDailyIndex() + 1).ToString());
            MetricsManager.LogEventWithParameters(lAnalyticsKey, lInfoObject, false);
        }
    }

    /// <summary>
    /// Reads the day within the daily cycle; GetCurrentDailyStartPoint and ResetDaily write it.
    /// </summary>
    public int CurrentDailyIndex()
    {
        int index = 0;
        Instance.GetSetting(CURRENT_DAILY_INDEX, out index);

        return index;
    }

    public bool DidCompleteDaily(int lDayIndex)
    {
        bool complete = false;

        // Out-of-range indices are clamped into 0 to 5, so -3 reads day 0's flag and 9 reads day
        // 5's.
        lDayIndex = Mathf.Clamp(lDayIndex, 0, 5);

        GetSetting(COMPLETED_DAILY + lDayIndex.ToString(), out complete);

        return complete;
    }

    /// <summary>
    /// Returns the start point stored once this call has advanced it (or stamped it on first run).
    /// </summary>
    public DateTime GetCurrentDailyStartPoint()
    {
        // Today's midnight is the start stamped when no start is stored yet.
        DateTime now = DateTime.Now;
        DateTime currentTransistion = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0);

        string lastTime = string.Empty;

        // When the next boundary hasn't passed yet, nothing is written and the stored start is
        // returned unchanged.
        if (GetSetting(CURRENT_DAILY, out lastTime))
        {
            // We've tracked the daily before, see if we can update it to the latest day. 
            currentTransistion = DateTime.ParseExact(lastTime, DAILY_TIME_FORMAT, CultureInfo.InvariantCulture);

            // The next boundary is the midnight after the stored start, found by adding a day and
            // dropping the time: a start at midnight of day D and one at 15:30 on day D both give
            // midnight of D+1.
            DateTime newTransition = currentTransistion.AddDays(1);

            newTransition = new DateTime(newTransition.Year, newTransition.Month, newTransition.Day, 0, 0, 0);

            Debug.Log("New Calandar based transition calculated: " + newTransition.ToLongTimeString());

            // Transition to the next day in the cycle. 
            if (newTransition < DateTime.Now)
            {
                // Make a note if it should show car icons or miderel. 
                SetSetting(DAILY_TOKENS_KIDS, !UsingCarIcons);

                // Within 24 hours, allow normal advancement. 
                if (newTransition.AddDays(1) > DateTime.Now)
                {
                    // Within one day after the boundary the cycle advances one step: index 3
                    // becomes 4, while index 4 gives 5, which resets the whole streak and starts
                    // again at 0.
                    int lastIndex = CurrentDailyIndex() + 1;

                    if (lastIndex >= 5)
                    {
                        ResetDaily(true);
                        lastIndex = 0;
                    }
                    else
                    {
                        // Only the three token flags are cleared, keeping the days already
                        // completed.
                        ResetDaily(false);
                    }

                    // Written after ResetDaily, so these replace the current-time start and zero
                    // index that ResetDaily(true) stores; the new start is the boundary midnight.
                    SetSetting(CURRENT_DAILY_INDEX, lastIndex);
                    SetSetting(CURRENT_DAILY, newTransition.ToString(DAILY_TIME_FORMAT, CultureInfo.InvariantCulture));
                }
                else /// More than a day has passed, reset the whole streak. 
                {
                    // Reached when now is a full day or more past the boundary, e.g. start at day
                    // D and now after midnight of D+2; ResetDaily(true) then stamps the current
                    // time as the start.
                    ResetDaily(true);
                }

            }

        }
        else
        {
            // Today's midnight is stored first, but ResetDaily(true) then replaces it with the
            // current time, which is what the method returns on this path.
            SetSetting(CURRENT_DAILY, currentTransistion.ToString(DAILY_TIME_FORMAT, CultureInfo.InvariantCulture));
            ResetDaily(true);
        }


        // Re-reads the setting so the result reflects whichever branch wrote last.
        GetSetting(CURRENT_DAILY, out lastTime);
        return DateTime.ParseExact(lastTime, DAILY_TIME_FORMAT, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Clears the three token flags. With lResetEntireStreak it also clears the completed flags for
    /// days 0 to 4, stamps the current time as the cycle start and sets the index to 0.
    /// WaterfallMenu.ResetWaterfallProgress runs in both cases.
    /// </summary>
    public void ResetDaily(bool lResetEntireStreak)
    {
        // Reset the current daily but not the streak. 
        SetSetting(HAS_DAILY_RIT, false);
        SetSetting(HAS_DAILY_RAT, false);
        SetSetting(HAS_DAILY_RUT, false);

        if (lResetEntireStreak)
        {
            for (int i = 0; i < 5; ++i)
            {
                SetSetting(COMPLETED_DAILY + i.ToString(), false);
            }

            SetSetting(CURRENT_DAILY, DateTime.Now.ToString(DAILY_TIME_FORMAT, CultureInfo.InvariantCulture));
            SetSetting(CURRENT_DAILY_INDEX, 0);
        }

        WaterfallMenu.ResetWaterfallProgress();
    }
    #endregion // Tokens

    #region Character Collection

    /// <summary>
    /// A character counts as unlocked if its own flag or the shared "all" flag is set, so
    /// UnlockCharacter("all") makes every name report unlocked.
    /// </summary>
    public bool IsCharacterUnlocked(string lCharacter)
    {
        bool unlocked = false;
        bool unlockAll = false;

        GetSetting(CHARCTER_UNLOCK_PREFIX + lCharacter, out unlocked);
        GetSetting(CHARCTER_UNLOCK_PREFIX + "all", out unlockAll);

        return unlocked || unlockAll;
    }

    public void UnlockCharacter(string lCharacter)
    {
        SetSetting(CHARCTER_UNLOCK_PREFIX + lCharacter, true);
    }

    public void SetActiveCharacter(CharacterRewardPackage lCharacter)
    {
		// Selections named all or new, in any letter case, are ignored and leave the stored
		// character as it was.
		if (lCharacter.Character.Equals("all", StringComparison.OrdinalIgnoreCase) || lCharacter.Character.Equals("new", StringComparison.OrdinalIgnoreCase))
			return;
		
        // Stored as the package's serialised JSON text, which LoadCurrentCharacter parses back.
        SetSetting(CURRENT_CHARACTER, lCharacter.Serialise());
    }

    public CharacterRewardPackage LoadCurrentCharacter()
    {
        CharacterRewardPackage currentCharacter = new CharacterRewardPackage();

        string character = string.Empty;
        if (GetSetting(CURRENT_CHARACTER, out character))
        {
            // Json.Deserialize must yield a JSON object here; any other JSON reaches Deserialise
            // as null through the as cast.
            currentCharacter.Deserialise(Json.Deserialize(character) as Dictionary<string, object>);
        }
        else
        {
            // With no saved selection, this falls back to "miderel" without saving anything.
            currentCharacter.Character = "miderel";
        }

        return currentCharacter;
    }

    /// <summary>
    /// Normalises a character name to the char_ form. Null or empty uses the current character, and
    /// a bare name gets the prefix. Four names are then mapped, e.g. "pirate" becomes "char_pirate"
    /// and then "char_capitan". All comparisons are case-sensitive.
    /// </summary>
    public string GetSafeCharString(string lCharString = null)
    {
        if(string.IsNullOrEmpty(lCharString))
        {
            lCharString = "char_" + User.Instance.LoadCurrentCharacter().Character;
        }
        else if(!lCharString.StartsWith("char_"))
        {
            lCharString = "char_" + lCharString;
        }

        Debug.Log("Get Safe Char String, initial report: " + lCharString);

        if(lCharString.Equals("char_pirate"))
        {
            lCharString = "char_capitan";
            Debug.Log("Converting name for consistency to: " + lCharString);
        }
        else
		if(lCharString.Equals("char_indiana_troll"))
		{
			lCharString = "char_indy_miderel";
			Debug.Log("Converting name for consistency to: " + lCharString);
		}
		else
		if(lCharString.Equals("char_snoop_troll"))
		{
			lCharString = "char_snoop";
			Debug.Log("Converting name for consistency to: " + lCharString);
		}
		else
		if(lCharString.Equals("char_hoshi"))
		{
			lCharString = "char_ninja";
			Debug.Log("Converting name for consistency to: " + lCharString);
		}

        Debug.Log("REsulting safe char string = " + lCharString);

        return lCharString;
    }

    /// <summary>
    /// Resolves a name to CharacterEnum. With no argument it takes GetSafeCharString() and strips
    /// char_, but a passed name is used as given and must be bare. After the same four renames plus
    /// new to new_char, Enum.Parse runs, which throws ArgumentException when no member matches. For
    /// example, "hoshi" becomes "ninja" and parses, while "char_hoshi" throws.
    /// </summary>
    public CharacterEnum GetCharacterEnum(string lCharacter = null)
    {
        if (string.IsNullOrEmpty(lCharacter))
        {
            lCharacter = GetSafeCharString();

            if (lCharacter.StartsWith("char_"))
            {
                lCharacter = lCharacter.Substring(5);
            }
        }

        if (lCharacter.Equals("pirate"))
        {
            lCharacter = "capitan";
        }
		else
		if (lCharacter.Equals("indiana_troll"))
		{
			lCharacter = "indy_miderel";
		}
		else
		if (lCharacter.Equals("snoop_troll"))
		{
			lCharacter = "snoop";
		}
		else
		if (lCharacter.Equals("hoshi"))
		{
			lCharacter = "ninja";
		}
		else
		if (lCharacter.Equals("new"))
		{
			lCharacter = "new_char";
		}

        return (CharacterEnum)Enum.Parse(typeof(CharacterEnum), lCharacter);
    }
    #endregion

    #region World Collection

    public bool IsWorldUnlocked(string lWorld)
    {
        WorldsEnum lEnum;
        // Unknown names give false instead of throwing because TryParse fails first; matching is
        // case-sensitive.
        return Enum.TryParse(lWorld, out lEnum) && IsWorldUnlocked(lEnum);
    }

    /// <summary>
    /// The WorldsEnum.all flag, set by UnlockWorld(WorldsEnum.all), makes every world count as
    /// unlocked.
    /// </summary>
    public bool IsWorldUnlocked(WorldsEnum lWorld)
    {
        bool unlocked = false;
        bool unlockAll = false;

        GetSetting(WORLD_UNLOCK_PREFIX + lWorld.ToString(), out unlocked);
        GetSetting(WORLD_UNLOCK_PREFIX + WorldsEnum.all.ToString(), out unlockAll);

        return unlocked || unlockAll;
    }

    public void UnlockWorld(WorldsEnum lWorld)
    {
        SetSetting(WORLD_UNLOCK_PREFIX + lWorld.ToString(), true);

        // Unlocking all worlds pays out the gold logged as refundable for worlds and sets that
        // amount to zero.
        if (lWorld == WorldsEnum.all)
        {
            RefundGoldFromWorldsPurchase();
        }
    }
    #endregion // World

    #region Distance

    public int FurthestDistance
    {
        get
        {
            int dist = 0;
            GetSetting(DISTANCE_HIGHEST, out dist);
            return dist;
        }
    }

    public int DistanceTotal
    {
        get
        {
            int dist = 0;
            GetSetting(DISTANCE_TOTAL, out dist);
            return dist;
        }
    }

    public void SetRunDistance(int lValue)
    {
        // Takes the two-wheel distance from PlayerController.Instance, so a player controller must
        // exist when this is called.
        SetRunDistance(lValue, PlayerController.Instance.TwoWheelDistance);
    }

    public void SetRunDistance(int lValue, float lTwoWheelDist)
    {
        // Compared with >=, so equalling the best also posts the score to the leaderboard; the run
        // distance, two-wheel distance and running total are written whatever the outcome.
        if (lValue >= FurthestDistance)
        {
            SetSetting(DISTANCE_HIGHEST, lValue);

            FAchievementManager.Instance.PostLeaderboardScore(lValue);
        }

        SetSetting(CURRENT_RUN_DISTANCE, lValue);
        SetSetting(TWO_WHEEL_DISTANCE, lTwoWheelDist);

        IncrementSetting(DISTANCE_TOTAL, lValue);
    }
    #endregion // Distance

    #region Gold

    /// <summary>
    /// Records the run's gold, adds it to the lifetime total and also credits it to the spendable
    /// balance.
    /// </summary>
    public void SetRunGold(int lValue)
    {
        SetSetting(CURRENT_RUN_GOLD, lValue);
        IncrementSetting(GOLD_COLLECTED_TOTAL, lValue);

        AddGold(lValue);
    }

    public int TotalGoldCollected
    {
        get
        {
            int value = 0;
            GetSetting(GOLD_COLLECTED_TOTAL, out value);
            return value;
        }
    }
    #endregion

    #region Playtime

    public void AddRunTime(float lTime)
    {
        // Whole seconds only, floored on each call: runs of 59.9 and 30.5 seconds add 59 and 30,
        // 89 in all.
        IncrementSetting(TIME_PLAYED, Mathf.FloorToInt(lTime));
    }

    public int PlayTime
    {
        get
        {
            int seconds = 0;
            GetSetting(TIME_PLAYED, out seconds);
            return seconds;
        }
    }
    #endregion

	#region Currency Refund
	/// <summary>
	/// Refundable amounts add up across calls until the matching RefundGoldFrom method pays them
	/// out.
	/// </summary>
	public void LogMoneyForUpgradeRefund(int lAmount)
	{
		IncrementSetting(UPGRADE_REFUNDABLE, lAmount);
	}

	public void RefundGoldFromUpgradePurchase()
	{
		// Pays the logged amount into the balance before zeroing it, so a second call adds nothing
		// until more is logged.
		AddGold(GetRefundableUpgradeAmount());
		SetSetting(UPGRADE_REFUNDABLE, 0);
	}

	public int GetRefundableUpgradeAmount()
	{
		int lAmount = 0;
		GetSetting(UPGRADE_REFUNDABLE, out lAmount);

		return lAmount;
	}

	public void LogMoneyForWorldsRefund(int lAmount)
	{
		IncrementSetting(WORLDS_REFUNDABLE, lAmount);
	}

	public void RefundGoldFromWorldsPurchase()
	{
		// Same pay-then-zero order as the upgrade refund, for the worlds amount.
		AddGold(GetRefundableWorldsAmount());
		SetSetting(WORLDS_REFUNDABLE, 0);
	}

	public int GetRefundableWorldsAmount()
	{
		int lAmount = 0;
		GetSetting(WORLDS_REFUNDABLE, out lAmount);

		return lAmount;
	}

	public void LogMoneyForCharactersRefund(int lAmount)
	{
		IncrementSetting(CHARACTERS_REFUNDABLE, lAmount);
	}

	public void RefundGoldFromCharactersPurchase()
	{
		// Same pay-then-zero order, for the characters amount.
		AddGold(GetRefundableCharactersAmount());
		SetSetting(CHARACTERS_REFUNDABLE, 0);
	}

	public int GetRefundableCharactersAmount()
	{
		int lAmount = 0;
		GetSetting(CHARACTERS_REFUNDABLE, out lAmount);

		return lAmount;
	}
	#endregion // Currency Refund

    #region Upgrades

    public bool UpgradeIsMaxedOut(string lName)
    {
        // Counts as maxed when the per-upgrade key exists at all, whatever value it holds, or when
        // every upgrade is unlocked.
        if(HasSetting(UPGRADE_MAXED_PREFIX + lName) || HasUnlockedAllUpgrades())
        {
            return true;
        }

        return false;
    }

    public void SetUpgradeMaxedOut(string lName)
    {
        SetSetting(UPGRADE_MAXED_PREFIX + lName, true);
    }

    /// <summary>
    /// Loads an upgrade stored under its type's Name. It creates T with Activator.CreateInstance,
    /// which needs a public parameterless constructor, and fills it from the JSON. It returns null
    /// when nothing is stored.
    /// </summary>
    public T GetCurrentUpgrade<T>() where T : SelnoRelObject
    {
        string name = typeof(T).Name;

        string serialisedData = string.Empty;
        if (GetSetting(name, out serialisedData))
        {
            T upgrade = Activator.CreateInstance<T>();
            SelnoRelObject obj = upgrade as SelnoRelObject;

            obj.Deserialise(Json.Deserialize(serialisedData) as Dictionary<string, object>);

            return upgrade;
        }

        return null;
    }

    public void SetUpgrade(LeveledUpgrade lUpgrade)
    {
        if (lUpgrade == null)
        {
            return;
        }

        // Keyed by the runtime type's Name, so GetCurrentUpgrade<T>() finds it only when T is that
        // exact type.
        string name = lUpgrade.GetType().Name;

        SetSetting(name, lUpgrade.Serialise());
    }

    /// <summary>
    /// The generic and Type overloads build the same key, so GetUtilityCount&lt;X&gt;() and
    /// GetUtilityCount(typeof(X)) read one value.
    /// </summary>
    public int GetUtilityCount<T>()
    {
        int count = 0;
        GetSetting(UTILITY_COUNT_PREFIX + typeof(T).Name, out count);

        return count;
    }

    public int GetUtilityCount(Type lUtilityType)
    {
        int count = 0;
        GetSetting(UTILITY_COUNT_PREFIX + lUtilityType.Name, out count);

        return count;
    }

    public void UtilityPurchased(GenericUpgradesItem lUtility)
    {
        if (lUtility == null)
        {
            return;
        }

        // Adds the item's Value, cast to int, to the count for its runtime type.
        IncrementSetting(UTILITY_COUNT_PREFIX + lUtility.GetType().Name, (int)lUtility.Value);
    }

    public void UtilityUsed<T>()
    {
        // Both UtilityUsed overloads subtract one from the same per-type key that UtilityPurchased
        // raises.
        DecrementSetting(UTILITY_COUNT_PREFIX + typeof(T).Name, 1);
    }

    public void UnlockAllUpgrades()
    {
        SetSetting(ALL_UPGRADES_UNLOCKED, true);
    }

    public bool HasUnlockedAllUpgrades()
    {
        bool unlocked = false;
        GetSetting(ALL_UPGRADES_UNLOCKED, out unlocked);

        return unlocked;
    }

    public bool HasMysteryBoxUnlocked()
    {
        // True for the one-off MysteryBox purchase or when every upgrade is unlocked.
        return HasOneTimePurchase<MysteryBox>() || HasUnlockedAllUpgrades();
    }

    public void UtilityUsed(GenericUpgradesItem lUtility)
    {
        DecrementSetting(UTILITY_COUNT_PREFIX + lUtility.GetType().Name, 1);
    }
    #endregion

    #region Trolley Upgrades

    /// <summary>
    /// Each part is saved only if TrolleyConfiguration reports it unlocked; a locked part leaves
    /// the previously saved part of that kind in place.
    /// </summary>
    public void SaveTrolleyConfig(TrolleyConfiguration lConfig)
    {
        if (TrolleyConfiguration.IsBodyUnlocked(lConfig.Body))
        {
            SetSetting(CURRENT_TROLLEY_BODY, lConfig.Body);
        }

        if (TrolleyConfiguration.IsWheelUnlocked(lConfig.Wheels))
        {
            SetSetting(CURRENT_TROLLEY_WHEELS, lConfig.Wheels);
        }

        if (TrolleyConfiguration.IsRearUnlocked(lConfig.Rear))
        {
            SetSetting(CURRENT_TROLLEY_REAR, lConfig.Rear);
        }

        if (TrolleyConfiguration.IsAccessoryUnlocked(lConfig.Accessory))
        {
            SetSetting(CURRENT_TROLLEY_ACCESSORY, lConfig.Accessory);
        }
    }

    public TrolleyConfiguration LoadTrolleyConfig()
    {
        // Starts from the default configuration and overrides each part that has a saved key, so
        // parts never saved keep their default values.
        TrolleyConfiguration config = TrolleyConfiguration.Default();

        string part = string.Empty;

        if (GetSetting(CURRENT_TROLLEY_BODY, out part))
        {
            config.Body = part;
        }

        if (GetSetting(CURRENT_TROLLEY_WHEELS, out part))
        {
            config.Wheels = part;
        }

        if (GetSetting(CURRENT_TROLLEY_REAR, out part))
        {
            config.Rear = part;
        }

        if (GetSetting(CURRENT_TROLLEY_ACCESSORY, out part))
        {
            config.Accessory = part;
        }

        return config;
    }

    /// <summary>
    /// Reads a JSON array of names stored under lPartKey. Entries that aren't strings become null
    /// through the as cast, and a missing key gives an empty list.
    /// </summary>
    public List<string> GetTrolleyUnlockList(string lPartKey)
    {
        bool unlocked = false;

        string parts = string.Empty;
        if (GetSetting(lPartKey, out parts))
        {
            List<object> partList = Json.Deserialize(parts) as List<object>;
            List<string> finalParts = new List<string>();

            for (int i = 0; i < partList.Count; ++i)
            {
                finalParts.Add(partList[i] as string);
            }

            return finalParts;
        }

        return new List<string>();
    }
    #endregion
	
	#region Pickups
    public bool TutorialHelmetCollected
    {
        get
        {
            bool collected = false;

            // HasSetting guards the read, so the result stays false until a value has been set.
            if (HasSetting(PICKED_UP_TUTORIAL_HELMET))
            {
                GetSetting(PICKED_UP_TUTORIAL_HELMET, out collected);
            }

            return collected;
        }
        set
        {
            SetSetting(PICKED_UP_TUTORIAL_HELMET, value);
        }
    }
    #endregion
	
	#region No Damage
	
	/// <summary>
	/// Returns 0 until a value is stored. The setter keeps only a new best: with 120 stored,
	/// setting 80 leaves 120 and setting 150 stores 150.
	/// </summary>
	public float NoDamageDistance
	{
		get
		{
			float dist = 0;
			
			if(HasSetting(NO_DAMAGE_DISTANCE))
			{
				GetSetting(NO_DAMAGE_DISTANCE, out dist);
			}
			
			return dist;
		}
		set
		{
			float lastDist = NoDamageDistance;
			
			if(value > lastDist)
			{
				SetSetting(NO_DAMAGE_DISTANCE, value);
			}
		}
	}
	#endregion
	
	#region GoldPerResource
	public void PickedUpRocket()
	{
		IncrementSetting(TOTAL_ROCKETS_COLLECTED, 1);
	}
	
	public int RocketsCollected
	{
		get
		{
			int rockets = 0;
			
			GetSetting(TOTAL_ROCKETS_COLLECTED, out rockets);
			
			return rockets;
		}
	}
	
	#endregion // Gold Per Resource
	
	#region Wof
	
	public void WonWheelOfFortunePrize()
	{
		IncrementSetting(WHEEL_PRIZE_TOTAL, 1);
	}
	
	public int WheelOfFortunePrizeTotal
	{
		get
		{
			int wofPrize = 0;
			
			GetSetting(WHEEL_PRIZE_TOTAL, out wofPrize);
			
			return wofPrize;
		}
	}
	#endregion // Wof
	
	#region Run out of Energy
	public void IncreaseRunOutOfEnergyCount()
	{
		IncrementSetting(ENERGY_EMPTY_TOTAL, 1);
	}
	
	public int TotalTimeRunOutOfEnergry
	{
		get
		{
			int value = 0;
			
			GetSetting(ENERGY_EMPTY_TOTAL, out value);
			
			return value;
		}
	}
	#endregion

    #region Jackpot

    public void SetJackpotVictory()
    {
        // The flag is stored as the int 1, not as a bool.
        SetSetting(JACKPOT_WON, 1);
    }

    #endregion // Jackpot

    #region Deaths

    /// <summary>
    /// Train and mamoth share the train counter. A type with no case raises only DEATHS_TOTAL,
    /// which every call increments.
    /// </summary>
    public void LogDeath(DeathType lType)
    {
        switch (lType)
        {
            case DeathType.dynomite:
                IncrementSetting(DEATHS_BY_DYNAMITE, 1);
                break;
            case DeathType.train:
            case DeathType.mamoth:
                IncrementSetting(DEATHS_BY_TRAIN, 1);
                break;
            case DeathType.obstacle:
                IncrementSetting(DEATHS_BY_OBSTACLE, 1);
                break;
            case DeathType.wall:
                IncrementSetting(DEATHS_BY_WALL, 1);
                break;
        }

        IncrementSetting(DEATHS_TOTAL, 1);
    }

    public int GetTotalDeaths()
    {
        int deaths = 0;
        GetSetting(DEATHS_TOTAL, out deaths);

        return deaths;
    }

    /// <summary>
    /// Mirrors the mapping in LogDeath, so train and mamoth read the same count; a type with no
    /// case returns 0 from the local initialisation.
    /// </summary>
    public int GetDeathsOfType(DeathType lType)
    {
        int deaths = 0;

        switch (lType)
        {
            case DeathType.dynomite:
                GetSetting(DEATHS_BY_DYNAMITE, out deaths);
                break;
            case DeathType.train:
            case DeathType.mamoth:
                GetSetting(DEATHS_BY_TRAIN, out deaths);
                break;
            case DeathType.obstacle:
                GetSetting(DEATHS_BY_OBSTACLE, out deaths);
                break;
            case DeathType.wall:
                GetSetting(DEATHS_BY_WALL, out deaths);
                break;
        }

        return deaths;
    }
    #endregion

    #region One Time Purchases
    public void RecordOneTimePurchase(GenericUpgradesItem lUtility)
    {
        // Flags the item's runtime type name; HasOneTimePurchase<T> and the instance overload both
        // read this key.
        SetSetting(ONE_OFF_PREFIX + lUtility.GetType().Name, true);
    }

    public bool HasOneTimePurchase<T>()
    {
        bool purchased = false;

        GetSetting(ONE_OFF_PREFIX + typeof(T).Name, out purchased);

        return purchased;
    }

    public bool HasOneTimePurchase(GenericUpgradesItem lUtility)
    {
        bool purchased = false;

        GetSetting(ONE_OFF_PREFIX + lUtility.GetType().Name, out purchased);

        return purchased;
    }


    /// <summary>
    /// Each of these checks the one-off flag for its reward package type.
    /// </summary>
    public bool HasHolyGrail()
    {
        return HasOneTimePurchase<HolyGrailRewardPackage>();
    }

    public bool HasPhilosophersStone()
    {
        return HasOneTimePurchase<PhilosophersStoneRewardPackage>();
    }
    #endregion
}
