/*
 * Renders CustomEditor on Android. When the native control is created, it selects all its text on
 * focus. On every property change it sets a flat background, text gravity and alignment. When the
 * editor is bound to a RequestCelllViewModel, it also draws a rounded border, ZENVARELGreen while
 * focused and the model's BorderColor otherwise, with a fill chosen by IsReadOnly. All colors are
 * read by key from ResourceContainer.AppResources.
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

[assembly: ExportRenderer(typeof(DortaTec.Views.CustomEditor), typeof(DortaTec.Renderer.Droid.CustomEditorRenderer))]
namespace DortaTec.Renderer.Droid
{
    public class CustomEditorRenderer : EditorRenderer
    {
        public CustomEditorRenderer(Context context) : base(context) { }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {

                base.OnElementPropertyChanged(sender, e);

                // Without a native control (not yet created or already disposed) there is nothing
                // to style.
                if (Control == null)
                {
                    return;
                }

                // These lines run on every property change, before the model check.
                Control.TextAlignment = Android.Views.TextAlignment.Gravity;
                // When a model is bound, SetBorderColor replaces this flat color with its own
                // drawable, so this color stays only for editors without a RequestCelllViewModel.
                Control.SetBackgroundColor(((Xamarin.Forms.Color)ResourceContainer.AppResources["ZENVARELBackground"]).ToAndroid());

                Control.Gravity = GravityFlags.Bottom | GravityFlags.Left;

                var element = sender as CustomEditor;

                // A sender that is not a CustomEditor, or any other binding context, gives a null
                // model, and no border is drawn.
                var model = element?.BindingContext as RequestCelllViewModel;
                if (model != null)
                {
                    // The focus check below runs right after this and sets the border again, so
                    // the final color always comes from that check.
                    if (e.PropertyName.Equals("BorderColor") && Control != null)
                    {
                        this.SetBorderColor(Control, model.BorderColor, model);
                    }

                    // IsFocused is a bindable property, so gaining or losing focus reaches this
                    // method. For example, on blur the border goes from ZENVARELGreen back to
                    // model.BorderColor.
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

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Editor> e)
        {
            base.OnElementChanged(e);
            if(Control != null)
            {
                // Tapping into the editor selects its whole text, so typing replaces it.
                Control.SetSelectAllOnFocus(true);
            }
        }

        /// <summary>
        /// Builds a new GradientDrawable on each call. Its fill is ZENVARELBackground for read-only
        /// models and ZENVARELWhite otherwise. It has a 4-pixel corner radius and a 2-pixel stroke
        /// in the given color, and it replaces the control's background.
        /// </summary>
        void SetBorderColor(FormsEditText control, Xamarin.Forms.Color color, RequestCelllViewModel model)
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

                // Replaces the raw input type with only the no-suggestions flag, which turns off
                // keyboard word suggestions for this field.
                control.SetRawInputType(Android.Text.InputTypes.TextFlagNoSuggestions);
            }
        }
    }
}
