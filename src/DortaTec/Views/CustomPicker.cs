/*
 * A Picker with a bindable BorderColor property, stored through GetValue and SetValue so styles
 * and bindings can set it.
 */
using Xamarin.Forms;

namespace DortaTec.Views
{
    public class CustomPicker : Picker
    {
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create("BorderColor", typeof(Color), typeof(CustomEditor));

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }
    }
}
