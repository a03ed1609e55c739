/*
 * Keeps one shared object holding the selected request ID and flags for which page navigation
 * returns to or comes from. The object is built on the first read of Instance and reused after
 * that.
 */
using System;

namespace EvdaVex.Data
{
	public class GlobalValueSingelton
	{
		#region Construction

		// Lazy Singelton
		private static GlobalValueSingelton instance;

		// Construktor for Lazy Singelton
		private GlobalValueSingelton()
		{
		}

		#endregion

		#region Public Properties

		public static GlobalValueSingelton Instance
		{
			get
			{
				// Creation is deferred to this first read, so every later read returns the same
				// object and its values.
				if (instance == null)
				{
					instance = new GlobalValueSingelton();
				}

				return instance;
			}
		}

		/// <summary>
		/// Each flag starts false and the ID null until some caller sets them. Nothing here resets
		/// them.
		/// </summary>
		public string SelectedRequestID { get; set; }
        public bool IsNavigatedBackToOverviewPage { get; set; }
        public bool IsNavigatedBackToRequestAllPage { get; set; }
        public bool IsNavigateBackToMachineDetailsRequest { get; set; }
        public bool IsNavigateBackToRequestDetails { get; set; }
        public bool IsNavigateBackFromRequestDetails { get; set; }
        public bool IsNavigateBackFromFinishRequestDetails { get; set; }
        public bool IsNavigateBackFromComment { get; set; }

        #endregion
    }
}
