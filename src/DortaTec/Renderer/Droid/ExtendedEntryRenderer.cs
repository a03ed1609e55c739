/*
 * Styles a Xamarin.Forms Entry's native control when it is created. It turns off keyboard
 * suggestions, selects all text on focus, and sets the background from app resources. The
 * focus-change override only calls the base.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using DortaTec.GlobalResources;
using Android.Views;

namespace DortaTec.Renderer.Droid
{
    public class ExtendedEntryRenderer : EntryRenderer
    {
        public ExtendedEntryRenderer(Context context) : base(context) { }

        protected override void OnFocusChanged(bool gainFocus, FocusSearchDirection direction, Android.Graphics.Rect previouslyFocusedRect)
        {
            base.OnFocusChanged(gainFocus, direction, previouslyFocusedRect);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Entry> e)
        {
            base.OnElementChanged(e);
            if (Control != null)
            {
                // This ZENVARELBackground drawable is replaced by the flat BorderColor set below,
                // because SetBackgroundColor swaps a non-color background for a plain color
                // drawable. The visible background is therefore BorderColor.
                GradientDrawable gd = new GradientDrawable();
                Xamarin.Forms.Color backgroundColor = (Xamarin.Forms.Color)ResourceContainer.AppResources["ZENVARELBackground"];
                gd.SetColor(backgroundColor.ToAndroid());

                var control = Control;
                if (control != null)
                {
                    control.SetBackground(gd);

                    // Replaces the raw input type with only the no-suggestions flag, which turns
                    // off word suggestions.
                    control.SetRawInputType(Android.Text.InputTypes.TextFlagNoSuggestions);
                }
            
                Control.SetBackgroundColor(((Xamarin.Forms.Color)ResourceContainer.AppResources["BorderColor"]).ToAndroid());

                //SELECTS ALL CONTENT OF ENTRY FIELD WITH TAPPING
                //https://forums.xamarin.com/discussion/3165/select-all-text-in-entry-upon-focus#latest
                Control.SetSelectAllOnFocus(true);
            }
        }
    }
}
