using System;

namespace EvdaVex.GlobalValues
{
	public static class GlobalValuesBase
	{
		/// <summary>
		/// Listen-only connection settings for the notification hub used for push registration.
		/// </summary>
		public const String ListenConnectionString = "Endpoint=sb://notifications.example/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=<SHARED_ACCESS_KEY>";
		public const String NotificationHubName = "<NOTIFICATION_HUB_NAME>";

	}
}
