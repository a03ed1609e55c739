using System.Collections.Generic;
using System.Linq;
using DortaTec.GlobalResources;
using EvdaVex.GlobalResources;
using EvdaVex.TorleLixBase;

namespace DortaTec.Services
{
    /// <summary>
    /// Die wählbaren Sprachen der App.
    /// </summary>
    public class LanguageStore
    {
        private static LanguageStore instance;

        private LanguageStore()
        {
            Languages = ResourceData.Languages.Select((language, index) => new LanguageEntry(language, ResourceData.LanguageNames[index])).ToList();
        }

        public static LanguageStore Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new LanguageStore();
                }
                return instance;
            }
        }

        /// <summary>
        /// The languages in the order of the text table.
        /// </summary>
        public List<LanguageEntry> Languages { get; }

        /// <summary>
        /// The entry of the saved language (Current.Language); the first language when it is unknown.
        /// It is the same instance as in <see cref="Languages"/>, so a picker shows it as selected.
        /// </summary>
        public LanguageEntry GetLastSelectedLanguage
        {
            get
            {
                string saved = Settings.Instance.GetString("Current.Language", Languages[0].ShortName);
                return Languages.FirstOrDefault(l => l.ShortName == saved) ?? Languages[0];
            }
        }
    }
}
