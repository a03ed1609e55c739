/*
 * Registers a page renderer for OverviewPage on Android. Its element-change override only calls
 * the base PageRenderer, so the page is drawn exactly as a plain page would be.
 */
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;


using DortaTec.Renderer.Droid;
using DortaTec.Services;
using DortaTec.Views;
using Android.Graphics;
using Android.Widget;

[assembly: ExportRenderer(typeof(global::DortaTec.Views.OverviewPage), typeof(CustomOverviewPageRenderer))]

namespace DortaTec.Renderer.Droid
{
    public class CustomOverviewPageRenderer : PageRenderer
    {
        public CustomOverviewPageRenderer(Context context) : base(context)
        {
        }
        protected override void OnElementChanged(ElementChangedEventArgs<Page> e)
        {
            base.OnElementChanged(e);
        }


    }
}
