/*
 * Groups ad providers into a named, typed sector and picks which one shows an ad. The constructor
 * builds a priority list from the order names, matched case-insensitively against the plugins.
 * Both isReady and showAd walk that list and use the first provider that reports it is available
 * for the sector type.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class FFAdSector
{
	public enum AdType
	{
		INTERSTITIAL,
		REWARDED_VIDEO,
		OFFERWALL,
	}

	private FFAdSector()
	{
		
	}

	/// <summary>
	/// Providers follow the order array, not the plugin list, and only the first plugin with a
	/// matching name is taken. An order name with no plugin is skipped, and a name listed twice
	/// adds that plugin twice. For example, order {"b","a"} with plugins [A, B] gives [B, A].
	/// </summary>
	public FFAdSector( string name, AdType type, string[] order, List<IAdProvider> plugins )
	{
		Debug.Log( "FNAP - Create Ad Sector " + name );
		sectorName = name;
		sectorType = type;
		_providers = new List<IAdProvider>( order.Length );

		for( int i = 0; i < order.Length; i++ )
		{
			for( int j = 0; j < plugins.Count; j++ )
			{
				if( plugins[ j ].getName().ToLower().Equals( order[ i ].ToLower() ) )
				{
					_providers.Add( plugins[ j ] );
					break;
				}
			}
		}
		
		Debug.Log( "FNAP - Create Ad Sector " + name + " Complete" );
	}

	public string sectorName { get; private set; }
	public AdType sectorType { get; private set; }

	private List<IAdProvider> _providers;

	public bool isReady()
	{
		for( int i = 0; i < _providers.Count; i++ )
		{
			if( _providers[ i ].isAvailable( sectorType ) == true )
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Only the first available provider is logged and given the callback, so the result comes from
	/// that provider. If no provider is available, a failure event is logged and the callback gets
	/// Failed at once.
	/// </summary>
	public void showAd( Action<FFAdverts.AdDisplayResult> callback )
	{
		bool didTrigger = false;
		int i;
		for( i = 0; i < _providers.Count; i++ )
		{
			if( _providers[ i ].isAvailable( sectorType ) == true )
			{
				// Catch Ad Impressions by Source
				string impressionEvent = "AdvertShown";
				Dictionary<string, string> eventData = new Dictionary<string, string>();
				eventData.Add( "Network", _providers[ i ].getName() );
				eventData.Add( "Space", sectorName );
				MetricsManager.LogEventWithParameters( impressionEvent, eventData, false );
				
				_providers[ i ].showAd( sectorType, callback );
				didTrigger = true;
				break;
			}
		}

		if( !didTrigger )
		{
			// Catch Failed Impressions
			string adFailedEvent = "AdvertFailedToShow";
			Dictionary<string, string> failEventData = new Dictionary<string, string>();
			failEventData.Add( "Space", sectorName );
			MetricsManager.LogEventWithParameters( adFailedEvent, failEventData, false );
			
			if( callback != null )
				callback( FFAdverts.AdDisplayResult.Failed );
		}
	}
}
