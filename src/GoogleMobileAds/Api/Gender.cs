/*
 * Gender values in the Google Mobile Ads API; Unknown is 0, the default.
 */
namespace GoogleMobileAds.Api
{
	public enum Gender
	{
		Unknown,
		Male,
		Female
	}
}
