/*
 * A Switch subclass that adds no behavior of its own to the base control.
 */
using Xamarin.Forms;

namespace DortaTec.Views
{
    public class CustomSwitch : Switch
    {
        public CustomSwitch()
        {
        }
    }
}
