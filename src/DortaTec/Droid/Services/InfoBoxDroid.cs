/*
 * Android InfoBox subclass whose ShowMessage override only forwards to the base class.
 */
using DortaTec.Services;

namespace DortaTec.Droid.Services
{
    public class InfoBoxDroid : InfoBox
    {
        public override void ShowMessage(string message, string title)
        {
            base.ShowMessage(message, title);
        }
    }
}
