using EvdaVex.TorleLixBase;
using System.Globalization;
using System.Threading;
using System;
using Xamarin.Forms;
using System.Collections.Generic;

namespace DortaTec.GlobalResources
{
    /// <summary>
    /// Class for translate all texts on screens
    /// </summary>
    public class Translator
    {
        /// <summary>
        /// OBJECT LOCKER
        /// </summary>
        static readonly object Sync = new object();

        /// <summary>
        /// Define instance of class
        /// </summary>
        private static Translator instance;

        /// <summary>
        /// list of regisered pages for translate
        /// </summary>
        readonly List<ITranslator> registeredItems = new List<ITranslator>();

        /// <summary>
        /// last translated lang
        /// </summary>
        string lastLanguage = string.Empty;

        /// <summary>
        /// Default Private constructor of class that will be called once
        /// </summary>
        Translator()
        {
        }

        /// <summary>
        /// Singleton instance of the class
        /// </summary>
        public static Translator Instance
        {
            get
            {                
                // The lock makes concurrent first calls share one instance.
                lock (Sync)
                {
                    if (instance == null)
                    {
                        instance = new Translator();
                    }

                    return instance;
                }
            }
        }

        /// <summary>
        /// create culture of app
        /// </summary>
        public void CreateCulture(bool reload = false)
        {
            string lang = Settings.Instance.GetString("Current.Language", "");
            // if setted language is empty of default will be loaded
            if (string.IsNullOrEmpty(lang))
            {
                // An empty saved setting falls back to English; an unknown culture name makes the
                // CultureInfo constructor throw.
                lang = "en";
            }

            var culture = new CultureInfo(lang);
            if (culture != null)
            {
                // Resources are reloaded only when the two-letter language differs from the last
                // one loaded, so switching between regional variants of one language (such as
                // en-US and en-GB) skips the reload.
                if (!lastLanguage.Equals(culture.TwoLetterISOLanguageName, StringComparison.OrdinalIgnoreCase))
                {
                    ResourceContainer.LoadCultureResources(culture);
                    lastLanguage = culture.TwoLetterISOLanguageName;
                }

                // Culture is set only on the calling thread; other threads keep their own culture.
                Thread.CurrentThread.CurrentCulture = culture;
                Thread.CurrentThread.CurrentUICulture = culture;
            }

            if (reload)
            {
                // StartTranslation runs later on the UI thread, which is given the culture set
                // here first, as it loads the resources from its own current culture.
                Device.BeginInvokeOnMainThread(() =>
                {
                    Thread.CurrentThread.CurrentCulture = culture;
                    Thread.CurrentThread.CurrentUICulture = culture;
                    // update and refresh page languages
                    StartTranslation();
                });
            }
        }

        /// <summary>
        /// register pages for started required translating
        /// </summary>
        /// <param name="item">ITranslater item</param>
        public void RegisterPageForTranslate(ITranslator item)
        {
            // Each page is registered once; registered pages are held for the singleton's lifetime
            // and are never removed here.
            if (!registeredItems.Contains(item))
            {
                registeredItems.Add(item);
            }
        }

        /// <summary>
        /// when applyed culture or lang, total pages are register for translating item required.
        /// </summary>
        public void StartTranslation()
        {
            // actualy load resources of translate file to runtime resource
            ResourceContainer.LoadCultureResources(Thread.CurrentThread.CurrentCulture);

            // all pages are registrated for translating shown on screen
            for (int i = 0; i < registeredItems.Count; i++)
            {
                // Null entries are skipped, so registering null adds a slot that is never
                // translated.
                if (registeredItems[i] != null)
                {
                    registeredItems[i].StartTranslate();
                }
            }
        }
    }
}
