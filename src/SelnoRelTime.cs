/*
 * Keeps the millisecond offset between the server clock and the device's UTC clock, stored in
 * PlayerPrefs so it survives restarts, and converts between Unix-epoch milliseconds and DateTime
 * with or without that offset. SynchroniseWithServerTime sets the offset; UtcNow and
 * EpochToDateTime add it.
 */
using System;
using UnityEngine;


public class SelnoRelTime
{
    private const string CACHED_DELTA_KEY = "ServerTimeCachedDelta";

	private static bool _needsCacheRetrieval = true;

    private static long _serverDeltaMillis;

	/// <summary>
	/// Read from PlayerPrefs only on the first get, defaulting to 0; the setter writes PlayerPrefs
	/// only when the value changes.
	/// </summary>
	public static long ServerDeltaMillis {
		get
		{
			if (_needsCacheRetrieval) 
			{
				_needsCacheRetrieval = false;
				if (PlayerPrefs.HasKey(CACHED_DELTA_KEY))
                {
                    _serverDeltaMillis = long.Parse(PlayerPrefs.GetString(CACHED_DELTA_KEY));
				}
                else
                {
                    _serverDeltaMillis = 0;
                }
			}
			return _serverDeltaMillis;
		}
		set
		{
			if (value != _serverDeltaMillis) 
			{
                PlayerPrefs.SetString(CACHED_DELTA_KEY, value.ToString());
                PlayerPrefs.Save();
			}
			_serverDeltaMillis = value;
		}
	}


	public static void SynchroniseWithServerTime(long serverTime)
    {
        // Example: a server time of 1,000,005,000 against a local 1,000,000,000 gives a delta of
        // 5000, so UtcNow runs five seconds ahead of the device.
        ServerDeltaMillis = serverTime - _localUtcMillis;
    }

    private static long _localUtcMillis
    {
        get { return (long)DateTime.UtcNow.Subtract(_epochZero).TotalMilliseconds; }
    }

    public static DateTime UtcNow
    {
        get
        {
            long sysTicksAtEpochZero = _epochZero.Ticks;
            // Milliseconds become ticks at 10,000 per millisecond, added to the epoch's tick
            // count.
            return new DateTime(( _localUtcMillis + ServerDeltaMillis ) * 10000 + sysTicksAtEpochZero, DateTimeKind.Utc);
        }
    }
	
    private static DateTime _epochZero = new DateTime( 1970, 1, 1, 0, 0, 0, DateTimeKind.Utc );

    public static DateTime EpochToDateTime( long pEpoch, bool includeServerOffset = true )
    {
        DateTime lDate = new DateTime( 1970, 1, 1, 0, 0, 0, DateTimeKind.Utc );
        lDate = lDate.AddMilliseconds( (includeServerOffset? ServerDeltaMillis : 0) + pEpoch);
        return lDate;
    }

    /// <summary>
    /// With default arguments this undoes EpochToDateTime: delta 5000 and epoch 1000 give 1970 plus
    /// 6000 ms, and converting back gives 6000 - 5000 = 1000.
    /// </summary>
    public static long DateTimeToEpoch( DateTime pTime, bool includeServerOffset = false )
    {
        long lMillis = (long)pTime.Subtract(_epochZero).TotalMilliseconds - (includeServerOffset? 0 : ServerDeltaMillis);
        return lMillis;
    }


    public static long GetStartOfDay( DateTime lTime )
    {
        DateTime lStartDay = new DateTime( lTime.Year, lTime.Month, lTime.Day, 0, 0, 0 );
        return DateTimeToEpoch( lStartDay );
    }

    public static long GetEndOfDay( DateTime lTime )
    {
        // Ends at 23:59:59 with no milliseconds, converted with the same default offset as
        // GetStartOfDay.
        DateTime lEndDay = new DateTime( lTime.Year, lTime.Month, lTime.Day, 23, 59, 59 );
        return DateTimeToEpoch( lEndDay );
    }
}
