/*
 * Contract for showing ads by sector, checking availability and handling pause changes.
 */
using System;

public interface IAdManager
{
	void showAd( MiderelAdverts.AdSector type, Action<FFAdverts.AdDisplayResult> callback );
	bool isAdSectorAvailable( MiderelAdverts.AdSector type );
	void handleActiveStateChange( bool paused );
}
