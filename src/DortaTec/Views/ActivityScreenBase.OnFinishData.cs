/*
 * Declares a callback delegate type that passes a sender, a text value and a cancel flag.
 */
using DortaTec.GlobalResources;
using Xamarin.Forms;

namespace DortaTec.Views
{
    public partial class ActivityScreenBase : ContentPage
    {
        #region Properties

        public delegate void OnFinishData(object sender, string text, bool cancel);

        #endregion Properties
    }
}
