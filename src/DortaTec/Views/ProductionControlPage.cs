/*
 * A static info page whose title, logo image and text are read from the app resources each time
 * translation runs.
 */
using DortaTec.GlobalResources;
using Xamarin.Forms;

namespace DortaTec.Views
{
    public class ProductionControlPage : MainBasePage
    {
        public ProductionControlPage()
        {
            Translator.Instance.RegisterPageForTranslate(this);
            StartTranslate();
        }

        /// <summary>
        /// The base call runs first, so the three values set below are the ones left in place.
        /// </summary>
        public override void StartTranslate()
        {
            base.StartTranslate();

            Title = ResourceContainer.AppResources["ProductionControlPage.Title"].ToString();
            FileSource = ImageSource.FromFile(ResourceContainer.AppResources["Splash.Logo"].ToString());
            InfoText = ResourceContainer.AppResources["ProductionControlPage.Text"].ToString();
        }
    }
}
