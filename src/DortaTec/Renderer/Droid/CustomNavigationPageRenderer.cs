/*
 * Overrides the AppCompat renderer for Xamarin.Forms NavigationPage on Android. Its only added
 * behaviour is to catch exceptions thrown while the base renderer attaches to the window and to
 * show them through InfoBox.DefaultBox instead of letting them propagate.
 */
using System;

using Android.Content;
using Android.Graphics;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android.AppCompat;


using DortaTec.Renderer.Droid;
using DortaTec.Services;

[assembly: ExportRenderer(typeof(global::Xamarin.Forms.NavigationPage), typeof(CustomNavigationPageRenderer))]

namespace DortaTec.Renderer.Droid
{
    public class CustomNavigationPageRenderer : NavigationPageRenderer
    {
        public CustomNavigationPageRenderer(Context context) : base(context)
        {
        }

        protected override void OnAttachedToWindow()
        {
            try
            {
                base.OnAttachedToWindow();
            }
            catch (Exception e)
            {
                InfoBox.DefaultBox.ShowMessage(e);
            }
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<NavigationPage> e)
        {
            // Adds nothing to the base element-change handling.
            base.OnElementChanged(e);
        }
    }
}
