/*
 * Checks the text tables and the language store. Lookups by language code return German for an
 * upper-case "DE" and fall back to English for "fr". A saved "Current.Language" setting comes back
 * as its entry in Languages.
 */
using DortaTec.GlobalResources;
using DortaTec.Services;
using EvdaVex.TorleLixBase;
using Xunit;

namespace DortaTec.Tests
{
    public class TextTableTests
    {
        [Fact]
        public void TextsComeInTheAskedLanguageAndUnknownLanguagesFallBackToEnglish()
        {
            Assert.Equal("Anmeldung", ResourceContainer.GetResources("DE")["LoginPage.Title"]);
            Assert.Equal("Login", ResourceContainer.GetResources("fr")["LoginPage.Title"]);
        }

        [Fact]
        public void LanguageStoreHandsBackTheSavedLanguageAsTheListedEntry()
        {
            Phone.Run(() =>
            {
                Settings.Instance.SetValue("Current.Language", "de");
                var saved = LanguageStore.Instance.GetLastSelectedLanguage;

                Assert.Same(LanguageStore.Instance.Languages[1], saved);
                Assert.Equal("Deutsch", saved.ToString());
                // Sets the language back to "en" so other tests start in English.
                Settings.Instance.SetValue("Current.Language", "en");
            });
        }
    }
}
