/*
 * A static info page whose title, request image and text are read from the app resources each time
 * translation runs.
 */
using DortaTec.GlobalResources;
using Xamarin.Forms;

namespace DortaTec.Views
{
    public class ServiceRequestPage : MainBasePage
    {
        public ServiceRequestPage()
        {
            Translator.Instance.RegisterPageForTranslate(this);
            StartTranslate();
        }

        public override void StartTranslate()
        {
            // Runs before the assignments below, so their values are the ones kept.
            base.StartTranslate();

            Title = ResourceContainer.AppResources["ServiceRequestPage.Title"].ToString();
            FileSource = ImageSource.FromFile(ResourceContainer.AppResources["Splash.Request"].ToString());
            InfoText = ResourceContainer.AppResources["ServiceRequestPage.Text"].ToString();
        }
    }
}
