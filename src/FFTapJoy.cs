/*
 * Wraps the Tapjoy Android plugin as an IAdProvider whose only ad is the offer wall, and turns
 * Tapjoy points into an OnPointsEarned event. A points request waits half a second, opens a
 * one-shot spend gate and asks for the balance. The balance handler spends any positive amount,
 * and the spend response raises OnPointsEarned. Requests start from MakePointsRequest or whenever
 * the app resumes, and failed balance queries are retried a limited number of times. Almost all
 * state is static and shared; only the enable flag belongs to the instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class FFTapJoy : MonoBehaviour, IAdProvider
{
    /// <summary>
    /// Raised with the points amount stored before the spend, once the spend response parses.
    /// </summary>
    public static Action<int> OnPointsEarned = null;

    /// <summary>
    /// With failure counts 0 to 4 a retry starts, so five retries follow the first failure and the
    /// sixth failure resets the count to 0.
    /// </summary>
    private const int RETRY_POINTS_GET = 5;

    public static FFTapJoy Instance { get; private set; }
   
	private static bool		_fullscreenAdAvailable = false;
	private static bool		_bannerAdAvailable = false;
	private static string		_bannerAdSpace = string.Empty;
	
	private static bool _offerWallActive = false;
    private static Action _onOfferWallClose = null;

    private static bool _fullscreenAdActive = false;
    private static string _currencyID = string.Empty;
    private static int _spendingPoints = 0;
    /// <summary>
    /// Lets a balance update trigger a spend only after a request has opened it, and only once per
    /// request.
    /// </summary>
    private static bool _canSpendPoints = false;
    private static int _pointsRetryAttempts = 0;

    private bool _isEnabled = true;

	public static FFTapJoy GetOrCreateGameObject(string id, string key, string currencyID, Transform parent)
	{
        if (Instance == null)
		{
            Debug.Log("FNAP - GetOrCreate FFTapJoy");
            GameObject FFTapJoyGO = new GameObject("FFTapJoy");

            Instance = FFTapJoyGO.AddComponent<FFTapJoy>();
            Instance.Init(id, key, currencyID);
			FFTapJoyGO.transform.parent = parent;

            Debug.Log("FNAP - GetOrCreate FFTapJoy Complete");
        }
        return Instance;
	}
	
    private void Init(string id, string key, string currencyID)
	{
        Debug.Log("FNAP - FFTapJoy Init");
        _currencyID = currencyID;

        TapjoyAndroid.init(id, key);
	
		_fullscreenAdAvailable = false;
		_bannerAdAvailable = false;
		_bannerAdSpace = string.Empty;

        // These static handlers are subscribed once, because Init only runs for the first
        // instance.
        TapjoyAndroidManager.getUpdatePointsEvent += _OnUpdateTapPoints;
        TapjoyAndroidManager.getSpendPointsResponseEvent += _OnSpendPointsSuccessAndroid;
        TapjoyAndroidManager.getUpdatePointsFailedEvent += _OnPointsUpdateFailedWithString;

        Debug.Log("FNAP - FFTapJoy Init Complete");
	}

    /// <summary>
    /// A resume (pauseStatus false) counts as the offer wall closing if one was opened, and every
    /// resume starts a new points request.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        Debug.Log("FFTapjoy: OnApplicationPause with status: " + pauseStatus);

        if (!pauseStatus)
        {
            if (_offerWallActive)
            {
                _offerWallActive = false;

                if (_onOfferWallClose != null)
                {
                    _onOfferWallClose();
                }
            }

            //Attempt to update points if we are in focus
            StartCoroutine(_GetAndSpendPoints());

        }

        
    }

    private static void _GetPoints()
    {
        Debug.Log("Calling getTapPoints from FFTapJoy");
        TapjoyAndroid.getTapPoints();
    }

    private static void _OnPointsUpdateFailed()
    {
        _OnPointsUpdateFailedWithString(string.Empty);
    }

    private static void _OnPointsUpdateFailedWithString(string data)
    {
        SelsaVan.Log("[Advert] Failed to get tappoints: " + data, false);

        // Instance is assigned before Init subscribes this handler, so it is set when a failure
        // arrives.
        if (_pointsRetryAttempts < RETRY_POINTS_GET)
        {
            SelsaVan.Log("[Advert]Trying again to get points...", false);
            Instance.StartCoroutine(Instance._GetAndSpendPoints());
            _pointsRetryAttempts++;
        }
        else
        {
            SelsaVan.Log("[Advert]Run out of retry attempts.", false);
            _pointsRetryAttempts = 0;
        }
    }

    private static void _OnRecieveCurrencyData(int amount,string currencyID, string currencyName)
    {
       
    }

    /// <summary>
    /// The amount is stored because the later spend response reports it from here; closing the gate
    /// stops further balance events from spending until the next request.
    /// </summary>
    private static void _OnUpdateTapPoints(int amount)
    {
        Debug.Log("[Advert]TapPoints Update returned: " + amount + " can spend? " + _canSpendPoints);

        _pointsRetryAttempts = 0;

        //Tapjoy logs an error if you try to spend with 0 points
        if (amount > 0 && _canSpendPoints)
        {
            SelsaVan.Log("[Advert]Attempting to spend points: " + amount, false);

            _spendingPoints = amount;
            TapjoyAndroid.spendTapPoints(amount);
            _canSpendPoints = false;
        }
    }

    /// <summary>
    /// A response string that does not parse is logged, and no earned event is raised.
    /// </summary>
    private static void _OnSpendPointsSuccessAndroid(string amount)
    {
        try
        {
            SelsaVan.Log("[Advert]FFTapjoy: Android spend points called with string value: " + amount, false);
            _OnSpendPointsSuccess(int.Parse(amount));
        }
        catch (Exception e)
        {
            SelsaVan.Log("[Advert]FFTapjoy: Failed to cast '" + amount + "' to int. " + e.Message, false);
        }
    }

    /// <summary>
    /// Reports the stored _spendingPoints rather than the parsed amount, then zeroes it.
    /// </summary>
    private static void _OnSpendPointsSuccess(int amount)
    {
        if (OnPointsEarned != null)
            OnPointsEarned(_spendingPoints);

        _spendingPoints = 0;
    }

    private IEnumerator _GetAndSpendPoints()
    {

        yield return new WaitForSeconds(0.5f);

        _canSpendPoints = true;
        _GetPoints();
    }

    public void MakePointsRequest()
    {
        StartCoroutine(_GetAndSpendPoints());
    }
	
	/// <summary>
	/// A null or empty currency id opens the default wall, otherwise that currency's wall; onClose
	/// replaces any earlier callback and runs on the next resume.
	/// </summary>
	public void ShowOfferWall(string currencyID = "", Action onClose = null)
	{
        _onOfferWallClose = onClose;

        if (string.IsNullOrEmpty(currencyID))
        {
		    _showOfferWall();
        }
        else
        {
            _showOfferWall(currencyID);
        }
	}
	
	private void _showOfferWall()
	{
		_offerWallActive = true;

		TapjoyAndroid.showOffers();
	}

    private void _showOfferWall(string currencyID)
    {
        _offerWallActive = true;

        TapjoyAndroid.showOffersWithCurrencyId(currencyID, false);
    }

    public string getName()
    {
        return "TapJoy";
    }

    public bool isAvailable(FFAdSector.AdType type)
    {
        return _isEnabled;
    }

    public void showAd(FFAdSector.AdType type, System.Action<FFAdverts.AdDisplayResult> callback)
    {
        ShowOfferWall(_currencyID, callback == null ? (Action)null : () => callback(FFAdverts.AdDisplayResult.Complete));
    }

    public bool isEnabled()
    {
        return _isEnabled;
    }

    public void setEnabled(bool lEnabled)
    {
        _isEnabled = lEnabled;
    }
}
