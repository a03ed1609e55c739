/*
 * Alarm screen on the shared main-page layout: the constructor registers it with the translator
 * and then calls StartTranslate, which loads the title, splash image and info text from the app
 * resources.
 */
using DortaTec.GlobalResources;
using DortaTec.Services;
using Xamarin.Forms;

namespace DortaTec.Views
{
    public class AlarmPage : MainBasePage
    {
        public AlarmPage()
        {
            Translator.Instance.RegisterPageForTranslate(this);
            StartTranslate();
        }

        public override void StartTranslate()
        {
            // The base call sets the login button caption; the lines below then add this page's
            // own texts and image.
            base.StartTranslate();

            Title = ResourceContainer.AppResources["AlarmPage.Title"].ToString();
            FileSource = ImageSource.FromFile(ResourceContainer.AppResources["Splash.Alarm"].ToString());
            InfoText = ResourceContainer.AppResources["AlarmPage.Text"].ToString();
        }
    }
}
