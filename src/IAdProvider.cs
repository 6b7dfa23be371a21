/*
 * Contract for one ad network: its name, availability per type, display and enabled flag.
 */
using System;

public interface IAdProvider
{
	string getName();
	bool isAvailable( FFAdSector.AdType type );
	void showAd( FFAdSector.AdType type, Action<FFAdverts.AdDisplayResult> callback );
	bool isEnabled();
	void setEnabled( bool lEnabled );
}
