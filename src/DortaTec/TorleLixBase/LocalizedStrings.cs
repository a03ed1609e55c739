/*
 * Keeps one lazily created instance that reads strings from the "Strings" resource set in the App
 * assembly, using the culture named by the "Current.Language" setting. Both members fall back when
 * building the culture or the lookup throws: GetCurrentCultureInfo returns the current UI culture,
 * and GetStrings returns the key it was given.
 */
using System;
using System.Globalization;
using System.Resources;
namespace DortaTec.TorleLixBase
{
    public class LocalizedStrings
    {
        private static LocalizedStrings instance;
        private ResourceManager resManager;

        private LocalizedStrings()
        {
            resManager = new ResourceManager("Strings", typeof(App).Assembly);
        }

        public static LocalizedStrings Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new LocalizedStrings();
                }

                return instance;
            }
        }

        public static CultureInfo GetCurrentCultureInfo()
        {
            try
            {
                return new CultureInfo(EvdaVex.TorleLixBase.Settings.Instance.GetString("Current.Language", string.Empty));
            }
            catch (Exception)
            {
                return CultureInfo.CurrentUICulture;
            }
        }

        public string GetStrings(string key)
        {
            try
            {
                // The setting is read again on every call, so a language change applies to the
                // next lookup without recreating the instance.
                CultureInfo culture = new CultureInfo(EvdaVex.TorleLixBase.Settings.Instance.GetString("Current.Language", string.Empty));
                return this.resManager.GetString(key, culture);
            }
            catch (Exception)
            {
                // Any failure, from an invalid culture name or from the resource lookup, hands
                // back the key unchanged so the caller still has text to show.
                return key;
            }
        }
    }
}
