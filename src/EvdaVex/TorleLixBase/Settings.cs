/*
 * Keeps app settings in the Application.Current.Properties dictionary, reached through a single
 * lazily built instance whose constructor seeds default entries. The typed getters for strings,
 * string lists and integers rest on the two-argument GetValue, which writes the default into the
 * dictionary when the key is missing, so reading a setting can add it. SetValue overwrites or
 * adds, and Save asks the platform to persist the dictionary. The Get...Info methods format stored
 * values behind localized labels for display. Application.Current must exist before Instance is
 * first read, because the constructor writes to Properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using DortaTec;
using DortaTec.Extensions;
using DortaTec.GlobalResources;
using Xamarin.Forms;

namespace EvdaVex.TorleLixBase
{
    public class Settings : IDisposable
    {
        #region Fields

        private static Settings instance;
        /// <summary>
        /// Set once by Dispose(bool). No other member here reads it.
        /// </summary>
        private bool disposedValue;

        #endregion

        #region Konstruktor

        private Settings()
        {
            this.InitializeProperties();
        }

        //Singelton
        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>The instance.</value>
        public static Settings Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new Settings();
                }
                return instance;
            }
        }
        #endregion


        /// <summary>
        /// Only writes the current keys to debug output on a thread-pool thread; it loads nothing.
        /// Being async void, it cannot be awaited by its caller.
        /// </summary>
        public async void Load()
        {
            await Task.Run(() => 
            {
                foreach (string key in Application.Current.Properties.Keys)
                {
                    Debug.WriteLine("Property: " + key);
                }
            }).ConfigureAwait(false);
        }


        public void Save()
        {
            // The returned task is not awaited, so Save returns before the write completes.
            Application.Current.SavePropertiesAsync();
        }

        public object GetValue(string entry)
        {
            // A missing key yields null without adding an entry, unlike the two-argument overload.
            if (Application.Current.Properties.ContainsKey(entry))
            {
                Application.Current.Properties.TryGetValue(entry, out object value);
                return value;
            }

            return null;
        }

        public bool GetBoolean(string entry)
        {
            if (Application.Current.Properties.ContainsKey(entry))
            {
                if (Application.Current.Properties.TryGetValue(entry, out object value))
                {
                    // A stored bool is returned directly. Any other value is cast to string and
                    // parsed case-insensitively, so "true" and "True" both give true. A stored int
                    // such as Server.BufferTime would throw InvalidCastException at the cast.
                    if (value is bool)
                    {
                        return (bool)value;
                    }

                    if (bool.TryParse((string)value, out bool isOk))
                    {
                        return isOk;
                    }
                }
            }

            // A missing key, a null value or text that is not a boolean all give false, and no
            // entry is added.
            return false;
        }

        public object GetValue(string entry, object defaultValue)
        {
            if (Application.Current.Properties.ContainsKey(entry))
            {
                // A key that exists with a null value returns that null, not defaultValue.
                if (Application.Current.Properties.TryGetValue(entry, out object value))
                {
                    return value;
                }
            }
            else
            {
                // The missing key is stored with this default, so later reads return it even when
                // a different default is passed. For example, GetInteger("X", 3) followed by
                // GetInteger("X", 7) returns 3 both times.
                Application.Current.Properties.TryAdd(entry, defaultValue);
            }

            return defaultValue;
        }
                /// <summary>
                /// When the text contains '|', it is split and empty pieces are dropped, so
                /// "de|en||fr" gives de, en and fr. Otherwise the whole text, even an empty one,
                /// becomes the single item.
                /// </summary>
                public IList GetStringArray(string entry, string defaultValue = "")
                {
                    List<string> result = new List<string>();
                    // Goes through GetString, so a missing key is stored with defaultValue.
                    string value = GetString(entry, defaultValue);

                    if (value.ContainsForAll("|"))
                    {
                        result.AddRange(value.Split("|".ToCharArray(), StringSplitOptions.RemoveEmptyEntries));
                    }
                    else
                    {
                        result.Add(value);
                    }

                    return result;
                }

                public string GetString(string entry, string defaultValue = "")
                {
                    var value = GetValue(entry, defaultValue);
                    // Null arises when the stored value or the supplied default is null. It
                    // becomes an empty string rather than the default.
                    if (value == null)
                    {
                        return string.Empty;
                    }

                    // Non-string values become text through ToString; for example, the bool stored
                    // for Server.AutoLogOn gives "False".
                    return value.ToString();
                }
        public int GetInteger(string entry, int defaultValue = 0)
        {
            var value = GetValue(entry, defaultValue);
            if (value != null)
            {
                // The value is parsed from its text form, so the int 10000 seeded for
                // Global.TabbedTimer comes back as 10000. Text such as "abc", or a number outside
                // the Int32 range, falls back to defaultValue.
                if (int.TryParse(value.ToString(), out int intValue))
                {
                    return intValue;
                }
            }

            return defaultValue;
        }

        public async Task<object> GetValueOrDefault(string entry, object defaultValue)
        {
            // The lookup runs synchronously before Task.FromResult wraps it, and a missing key is
            // stored with the default just as in GetValue.
            return await Task.FromResult(this.GetValue(entry, defaultValue)).ConfigureAwait(false);
        }

        public void SetValue(string entry, object value)
        {
            // Unlike AddProperty without force, this always replaces an existing value.
            if (Application.Current.Properties.ContainsKey(entry))
            {
                Application.Current.Properties[entry] = value;
            }
            else
            {
                Application.Current.Properties.TryAdd(entry, value);
            }
        }

        public string GetServerNameInfo()
        {
            // Two lookups happen here. Server.CurrentServer holds the key of another entry (seeded
            // as "Server.Productive"), and that entry holds the address shown. If the pointer
            // names no entry, the outer GetString stores that name with an empty value and the
            // result is empty.
            string result = this.GetString(this.GetString("Server.CurrentServer", string.Empty));
            result = result.ReplaceWithRegEx("https://", string.Empty);
            result = result.ReplaceWithRegEx("/engelmobile/json/", string.Empty);

            // The result reads as "<label>: <address>", with the label taken from the app
            // resources under Menu.Servername.Text.
            result = string.Format(CultureInfo.CurrentCulture, "{0}: {1}", ResourceContainer.AppResources["Menu.Servername.Text"].ToString(), result);
            return result;
        }

        public string GetUserNameInfo()
        {
            string result = this.GetString("Login.Username");
            result = string.Format(CultureInfo.CurrentCulture, "{0}: {1}", ResourceContainer.AppResources["LoginPage.Username"].ToString(), result);
            return result;
        }

        public string GetLanguageInfo()
        {
            string result = this.GetString("Current.Language");
            result = string.Format(CultureInfo.CurrentCulture, "{0}: {1}", ResourceContainer.AppResources["LoginPage.Language"].ToString(), result);
            return result;
        }

        public string GetVersionInfo()
        {
            return "Version: " + App.AppVersion;
        }

        #region IDisposable

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The static instance is not cleared, so Instance keeps returning this same object after
        /// disposal.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposedValue)
            {
                this.disposedValue = true;
            }
        }
        #endregion

        #region private Methoden

        /// <summary>
        /// The force flag decides whether a saved value survives. Forced entries (server addresses,
        /// the current-server pointer, the language list, session data and the timer) are reset to
        /// these defaults each time the singleton is built. Unforced ones, such as credentials,
        /// filters, push and profile settings, keep whatever value is already stored.
        /// </summary>
        private void InitializeProperties()
        {
            //Server-Adressen
            AddProperty("Server.Develop",        "e-connectd.example",             true);
            AddProperty("Server.Testsystem",     "e-connectq.example",             true);
            AddProperty("Server.Productive",     "e-connect.example",              true);
            // Holds the key of one of the three address entries above, not an address itself.
            // Being forced, it points back to Server.Productive whenever Settings is built.
            AddProperty("Server.CurrentServer",  "Server.Productive",              true);

            AddProperty("Server.IsAvailable",    false,                            false);
            AddProperty("Server.BufferTime",     5,                                false);
            AddProperty("Server.AutoLogOn",      false,                            false);
            AddProperty("Server.Identifier",     string.Empty,                     false);

            //Login-Information
            AddProperty("Login.Username",        string.Empty,                     false);
            AddProperty("Login.Password",        string.Empty,                     false);
            // The languages are stored as one '|'-joined text, which GetStringArray splits back
            // into a list.
            AddProperty("Login.LanguageList",    string.Join("|", ResourceData.Languages), true);

            //Current Session-Data
            AddProperty("Session.Data",          string.Empty,                     true);
            AddProperty("Session.IsStateChecked", false,                           true);

            AddProperty("Session.DataOk",         false,                            true);
            AddProperty("Global.TabbedTimer",     10000,                            true);

            //Filter-Einstellungen
            AddProperty("Filter.SSLNotActive",    false,                            false);
            AddProperty("Filter.IsFilterOnlineBox", false,                          false);
            AddProperty("Filter.ShowOffline",     true,                             false);

            AddProperty("Current.Language",       "en",                             false);

            // Push - Einstellungen
            AddProperty("Push.ServiceRequest", false,                               false);
            AddProperty("Push.StandStill",     false,                               false);
            AddProperty("Push.Alarm",          false,                               false);
            AddProperty("Push.Token",          string.Empty,                        false);
            AddProperty("Push.OldToken",       string.Empty,                        false);
            AddProperty("Push.SendToken",      true,                                false);

            // user profile
            AddProperty("Profile.Name",          string.Empty,                      false);
            AddProperty("Profile.Telefon",       string.Empty,                      false);
            AddProperty("Profile.EMail",         string.Empty,                      false);
            AddProperty("Profile.ImageSourcePath", string.Empty,                    false);
        }

        /// <summary>
        /// Add runs only after ContainsKey fails, so it cannot meet a duplicate key. An existing
        /// key is overwritten only when force is true.
        /// </summary>
        private static void AddProperty(string key, object value, bool force = false)
        {
            if (Application.Current.Properties.ContainsKey(key))
            {
                if(force)
                {
                    Application.Current.Properties[key] = value;
                }
                return;
            }

            Application.Current.Properties.Add(key, value);
        }
        #endregion
    }

}
