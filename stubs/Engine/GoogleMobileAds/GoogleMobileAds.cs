// Stand-in for the Google Mobile Ads plugin's AdSize and AdRequest (GoogleMobileAds.Api), named by the game's GoogleMobileAds/Common files.
namespace GoogleMobileAds.Api
{
	public class AdSize { }
	public class AdRequest { }
}
