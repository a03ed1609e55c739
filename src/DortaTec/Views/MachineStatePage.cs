/*
 * Machine-state screen on the shared main-page layout: at construction it registers with the
 * translator and calls StartTranslate, which loads its title, splash image and info text from the
 * app resources.
 */
using DortaTec.GlobalResources;
using Xamarin.Forms;

namespace DortaTec.Views
{
    public class MachineStatePage : MainBasePage
    {
        public MachineStatePage()
        {
            Translator.Instance.RegisterPageForTranslate(this);
            StartTranslate();
        }

        public override void StartTranslate()
        {
            // Sets the login button caption first; the three lines below then fill in what this
            // page shows.
            base.StartTranslate();

            Title = ResourceContainer.AppResources["MachineStatePage.Title"].ToString();
            FileSource = ImageSource.FromFile(ResourceContainer.AppResources["Splash.Machine"].ToString());
            InfoText = ResourceContainer.AppResources["MachineStatePage.Text"].ToString();
        }
    }
}
