using System;
using Xamarin.Essentials;

namespace DortaTec.Services
{
    /// <summary>
    /// Store-allgemeine Klasse.
    /// </summary>
    public class StoreLoader
    {   
        #region Fields
        static StoreLoader baseStore;

        /// <summary>
        /// Gets the default store loader.
        /// </summary>
        public static StoreLoader DefaultStoreLoader
        {
            get
            {
                // Created lazily on first access. It is always the Android loader, so overrides
                // there apply to every caller.
                if (baseStore == null)
                {
                    baseStore = new StoreLoaderAndroid();
                }
                return baseStore;
            }
        }

        /// <summary>
        /// Url-Adresse des Stores
        /// </summary>
        public Uri UrlStore { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// Opens the url store.
        /// </summary>
        public virtual void OpenStore()
        {
            // UrlStore must be set before this is called. The launch is not awaited, so a failure
            // does not reach the caller.
            Launcher.OpenAsync(UrlStore);
        }
        #endregion
    }
}
