using System;

namespace EvdaVex.GlobalValues
{
	public static class Constants
	{
		/// <summary>
		/// Listen-only connection settings for the notification hub used for push registration.
		/// def.txt may replace them (listenCS, notificationHN).
		/// </summary>
		public static String ListenConnectionString { get; set; } = "Endpoint=sb://notifications.example/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=<SHARED_ACCESS_KEY>";
		public static String NotificationHubName { get; set; } = "<NOTIFICATION_HUB_NAME>";

		/// <summary>
		/// SHA-256 (hex) of the service login's password, from def.txt (service); without it there
		/// is no service login.
		/// </summary>
		public static String ServicePassword { get; set; } = string.Empty;

	}
}
