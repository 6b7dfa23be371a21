/*
 * Counts app launches in PlayerPrefs and calls the supplied prompt callback once the count reaches
 * runsBeforePrompt, then starts counting again from zero. Once UserHasRated has stored its flag,
 * OpenOrResume does nothing.
 */
using System;
using UnityEngine;


public class RateThisApp
{
  const string COUNTER_NAME = "APP_RUN_COUNT";
  const string RATED_FLAG_NAME = "HAS_RATED_APP";
  const string LAST_PROMPT_TICK = "LAST_RATE_PROMPT";

  public static int runsBeforePrompt = 5;

  public static
  void  OpenOrResume(Action ShowRateThisAppPrompt)
  {
    if (UnityEngine.PlayerPrefs.GetInt(RATED_FLAG_NAME) != 1)
    {
      // A missing key reads as 0, and negative stored values are raised to 0. With
      // runsBeforePrompt 5, the prompt shows on the sixth call: counts 0 to 4 increment, and count
      // 5 prompts.
      int count = Mathf.Max(0, UnityEngine.PlayerPrefs.GetInt(COUNTER_NAME));

      Debug.Log("Run counter = " + count + "  vs threshold = " + runsBeforePrompt);

      if (count >= runsBeforePrompt)
      {
        ShowRateThisAppPrompt();

        // Reset the counter
        count = 0;
        PlayerPrefs.SetInt(COUNTER_NAME, count);
        PlayerPrefs.Save();
      }
      else
      {
        // Increment our open app count
        count++;
        PlayerPrefs.SetInt(COUNTER_NAME, count);
        PlayerPrefs.Save();
      }
    }
  }

  public static void UserHasRated()
  {
    PlayerPrefs.SetInt(RATED_FLAG_NAME, 1);
    PlayerPrefs.Save();
  }
}
