/*
 * Styles a Xamarin.Forms Picker's native control when it is created. It sets white hint text, a
 * single text line, start gravity, and a background drawable that shows no border.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using DortaTec.Services;
using Android.Views;
using DortaTec.Views;
using DortaTec.ViewModels;

namespace DortaTec.Renderer.Droid
{
    public class ExtendPickerRenderer : PickerRenderer
    {
        public ExtendPickerRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Picker> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                Control.SetHintTextColor(Android.Graphics.Color.White);
                Control.SetSingleLine(true);
                Control.Gravity = GravityFlags.Start;

                GradientDrawable gd = new GradientDrawable();
                // Zero stroke width draws no visible line, and with no fill set the drawable is
                // transparent.
                gd.SetStroke(0, Android.Graphics.Color.LightGray);
                Control.SetBackground(gd);
            }
        }
    }
}
