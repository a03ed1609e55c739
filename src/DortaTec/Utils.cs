using System;
using EvdaVex.TorleLixBase;

namespace DortaTec
{
    /// <summary>
    /// Hilfsfunktionen der App.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// Returns the id of this installation. It is made once and kept in the settings, so every
        /// call gives the same value.
        /// </summary>
        public static string GetIdentifier()
        {
            string id = Settings.Instance.GetString("Server.Identifier");
            if (string.IsNullOrEmpty(id))
            {
                id = Guid.NewGuid().ToString("N");
                Settings.Instance.SetValue("Server.Identifier", id);
                Settings.Instance.Save();
            }
            return id;
        }
    }
}
