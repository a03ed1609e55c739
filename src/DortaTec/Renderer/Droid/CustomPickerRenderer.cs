/*
 * Renders CustomPicker on Android. When the native control is created, it shows a hint from app
 * resources in white text, keeps the text on one line aligned to the start, and gives it a
 * borderless background. On property changes, pickers bound to a RequestCelllViewModel get a
 * rounded border: ZENVARELGreen while focused and the model's BorderColor otherwise, with a fill
 * chosen by IsReadOnly.
 */
using System.ComponentModel;

using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using DortaTec.Services;
using DortaTec.GlobalResources;
using Android.Views;
using DortaTec.Views;
using DortaTec.ViewModels;

[assembly: ExportRenderer(typeof(DortaTec.Views.CustomPicker), typeof(DortaTec.Renderer.Droid.CustomPickerRenderer))]
namespace DortaTec.Renderer.Droid
{
    public class CustomPickerRenderer : PickerRenderer
    {
        public CustomPickerRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Picker> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                // The hint text is looked up by the MachineRequestSelect key in the app resources.
                Control.Hint = ResourceContainer.AppResources["MachineRequestSelect"].ToString();
                Control.SetHint(e.NewElement, Control.Hint);

                Control.SetHintTextColor(Android.Graphics.Color.White);
                Control.SetSingleLine(true);
                Control.Gravity = GravityFlags.Start;

                // A zero-width stroke draws no border, and with no fill set the drawable is
                // transparent.
                GradientDrawable gd = new GradientDrawable();
                gd.SetStroke(0, Android.Graphics.Color.LightGray);
                Control.SetBackground(gd);
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            var element = sender as CustomPicker;

            // Only a CustomPicker bound to a RequestCelllViewModel gets a border; any other sender
            // or binding context leaves the background from OnElementChanged.
            var model = element?.BindingContext as RequestCelllViewModel;
            if (model != null)
            {
                // The focus check below runs right after this and sets the border again, so the
                // focus state decides the final color.
                if (e.PropertyName.Equals("BorderColor") && Control != null)
                {
                    this.SetBorderColor(Control, model.BorderColor, model);
                }

                // IsFocused is bindable, so focus changes arrive here. For example, while the
                // picker is focused the border is ZENVARELGreen, and after it loses focus it
                // returns to model.BorderColor.
                if (element.IsFocused)
                {
                    if (Control != null)
                    {
                        this.SetBorderColor(Control, (Xamarin.Forms.Color)ResourceContainer.AppResources["ZENVARELGreen"], model);
                    }
                }
                else
                {
                    if (Control != null)
                    {
                        this.SetBorderColor(Control, model.BorderColor, model);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new drawable on each call. Its fill is ZENVARELBackground when read-only and
        /// ZENVARELWhite otherwise, with a 4-pixel corner radius and a 2-pixel stroke in the given
        /// color. It becomes the background.
        /// </summary>
        void SetBorderColor(EditText control, Xamarin.Forms.Color color, RequestCelllViewModel model)
        {
            GradientDrawable gd = new GradientDrawable();

            if (model.IsReadOnly)
            {
                gd.SetColor(((Xamarin.Forms.Color)ResourceContainer.AppResources["ZENVARELBackground"]).ToAndroid());
            }
            else
            {
                gd.SetColor(((Xamarin.Forms.Color)ResourceContainer.AppResources["ZENVARELWhite"]).ToAndroid());
            }

            if (control != null)
            {   
                gd.SetCornerRadius(4.0f);
                gd.SetStroke(2, color.ToAndroid());
                Control.SetBackground(gd);
                control.SetBackground(gd);

                // Replaces the raw input type with only the no-suggestions flag.
                control.SetRawInputType(Android.Text.InputTypes.TextFlagNoSuggestions);
            }
        }
    }



}
