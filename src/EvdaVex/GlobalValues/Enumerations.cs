/*
 * Groups the app's state enums in one static class; most members carry Description attributes
 * holding German display text, while Visibility and DeviceType have none. No values are assigned
 * except DeviceType.Unknown = 9, so every other enum counts from 0 and its first member is also
 * its default value.
 */
using DortaTec;
using EvdaVex.Connection;
using System.Collections.Generic;
using System.ComponentModel;
using Key = System.Collections.Generic.KeyValuePair<string, string>;
using Settings = EvdaVex.TorleLixBase.Settings;




namespace EvdaVex.GlobalValues
{
	public static class Enumerations
	{
		#region public enum ServerState
		/// <summary>
		/// Offline is 0, so an unset ServerState reads as Offline rather than Unknown.
		/// </summary>
		public enum ServerState
		{

			[Description("Box Offline")]
			Offline,
			[Description("Box Online")]
			Online,
			[Description("kein Status")]
			Unknown

		}
		#endregion
		#region public enum RequestState
		/// <summary>
		/// The three Comment members at 4 to 6 mirror Available, TechnicansConnect and
		/// AvailableOffline at 1 to 3.
		/// </summary>
		public enum RequestState
		{

			[Description("kein")]
			No,
			[Description("vorhanden")]
			Available,
			[Description("Techniker verbunden")]
			TechnicansConnect,
			[Description("Vorhanden & Offline")]
			AvailableOffline,
			[Description("Vorhanden mit Kommentar")]
			AvailableComment,
			[Description("Techniker verbunden mit Kommentar")]
			TechnicansConnectComment,
			[Description("Vorhanden & Offline mit Kommentar")]
			AvailableOfflineComment,
		}
		#endregion
		public enum ProductionState
		{
			[Description("keine Daten")]
			No,
			[Description("steht")]
			StandStill,
			[Description("läuft")]
			Running,
			[Description("Offline")]
			Offline

		}
		public enum Visibility
		{
			Visible,
			Collapsed,
		}

		#region public enum ContractState
		public enum ContractState
		{
			[Description("Vertraglos")]
			No,
			[Description("Vertrag vorhanden")]
			Yes
		}
		#endregion

		#region public enum ComplianceState
		public enum ComplianceState
		{
			[Description("keine Genehmigung erteilt")]
			Nothing,
			[Description("nur die rechtliche Freigabe")]
			OnlyLegalRelease,
			[Description("nur die technische Freigabe")]
			OnlyTechnicalRelease,
			[Description("alle Freigabe wurden erteilt")]
			AllReleases
		}
		#endregion

		#region public enum StatusCode
		/// <summary>
		/// Ok is 0, so default(StatusCode) is Ok even when no status was set.
		/// </summary>
		public enum StatusCode
		{
			[Description("OK")]
			Ok,
			[Description("Unbekannt")]
			Unknown,
			[Description("Ungültig")]
			Invalid,
			[Description("Keine Session")]
			NoSession,
			[Description("Keine Daten")]
			NoData,
			
		}
		#endregion
		/// <summary>
		/// Box is 2 and Unknown is 9, leaving no members at 3 to 8.
		/// </summary>
		public enum DeviceType
		{
			Machine,
			Robot,
			Box,
			Unknown = 9
		}
	}
}
