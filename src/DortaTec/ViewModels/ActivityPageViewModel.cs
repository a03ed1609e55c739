/*
 * Holds three texts for an activity page as bindable properties. Each setter passes the new value
 * and its backing field to the base class's SetProperty, and each getter returns the stored field
 * unchanged.
 */
namespace DortaTec.ViewModels
{
    public class ActivityPageViewModel : BaseViewModel
    {
        private string label1;
        private string label2;
        private string label3;

        public string Label1
        {
            get
            {
                return this.label1;
            }

            set
            {
                this.SetProperty(ref this.label1, value);
            }
        }

        public string Label2
        {
            get
            {
                return this.label2;
            }

            set
            {
                this.SetProperty(ref this.label2, value);
            }
        }

        public string Label3
        {
            get
            {
                return this.label3;
            }

            set
            {
                this.SetProperty(ref this.label3, value);
            }
        }
    }
}
