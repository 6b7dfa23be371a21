/*
 * Push notification services: Apple is 0, GoogleCloud is 1 and Amazon is 2.
 */
namespace EvneDor.PushNotifications.PushNotifier
{
	public enum PushNotificationPlatform
	{
		Apple,
		GoogleCloud,
		Amazon
	}
}
