/*
 * Overrides the renderer for Xamarin.Forms Label on Android so that each native label uses a
 * typeface loaded from the app's assets. The asset path is read from the "CompanyFont - LT" app
 * resource.
 */
using System;

using Android.Content;
using Android.Graphics;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Exception = System.Exception;


using DortaTec.Renderer.Droid;
using DortaTec.Services;
using DortaTec.GlobalResources;

[assembly: ExportRenderer(typeof(global::Xamarin.Forms.Label), typeof(CustomLabelRenderer))]

namespace DortaTec.Renderer.Droid
{
    public class CustomLabelRenderer : LabelRenderer
    {
        public CustomLabelRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            try
            {
                base.OnElementChanged(e);

                if (Control != null)
                {
                    // A new Typeface is loaded from the asset for each label whose native control
                    // exists.
                    Typeface font = Typeface.CreateFromAsset(Context.Assets, ResourceContainer.AppResources["CompanyFont - LT"].ToString());
                    Control.Typeface = font;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the base setup or from font loading are passed to InfoBox
                // instead of being rethrown.
                InfoBox.DefaultBox.ShowMessage(ex);
            }
        }
    }
}
