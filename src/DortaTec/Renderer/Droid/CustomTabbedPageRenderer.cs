/*
 * Overrides the AppCompat renderer for Xamarin.Forms TabbedPage on Android. Exceptions raised
 * while attaching to the window are shown through InfoBox.DefaultBox instead of propagating. When
 * a new page is assigned, the hosting activity's action bar, if there is one, is switched to
 * standard navigation mode.
 */
using System;

using Android.Content;
using Android.Graphics;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android.AppCompat;

using DortaTec.Renderer.Droid;
using DortaTec.Services;

[assembly: ExportRenderer(typeof(global::Xamarin.Forms.TabbedPage), typeof(CustomTabbedPageRenderer))]

namespace DortaTec.Renderer.Droid
{
    public class CustomTabbedPageRenderer : TabbedPageRenderer
    {
        public CustomTabbedPageRenderer(Context context) : base(context)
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
        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<TabbedPage> e)
        {
            base.OnElementChanged(e);

            // Skipped when the element is being removed and NewElement is null.
            if (e.NewElement != null)
            {
                // If Context is not an Activity, the as-cast gives null and the mode is left
                // unchanged.
                var activity = Context as Android.App.Activity;
                if(activity != null && activity.ActionBar != null)
                {
                    // Standard mode shows the title and icon instead of action-bar tabs or a list.
                    activity.ActionBar.NavigationMode = Android.App.ActionBarNavigationMode.Standard;
                }
            }
        }
    }
}
