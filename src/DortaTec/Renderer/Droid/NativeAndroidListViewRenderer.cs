/*
 * Overrides the renderer for Xamarin.Forms ListView on Android so that lists with SelectionMode
 * None show no selection highlight. Exceptions during setup are shown through InfoBox.DefaultBox
 * instead of propagating.
 */
using System;

using Android.Content;
using Android.Graphics;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using System.Collections.Generic;
using DortaTec.Services;

using DortaTec.Renderer.Droid;

[assembly: ExportRenderer(typeof(global::Xamarin.Forms.ListView), typeof(NativeAndroidListViewRenderer))]


namespace DortaTec.Renderer.Droid
{
    public class NativeAndroidListViewRenderer : ListViewRenderer
    {
        static readonly SortedList<string, KeyValuePair<float, float>> motionList = new SortedList<string, KeyValuePair<float, float>>();

        public NativeAndroidListViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<ListView> e)
        {
            try
            {
                base.OnElementChanged(e);

                // Only the newly attached element is checked. Lists with Single selection keep the
                // default native selector.
                if (e.NewElement != null) {
                    if (e.NewElement.SelectionMode == ListViewSelectionMode.None)
                    {
                        // Disable selection color on Android  
                        Control.SetSelector(Android.Resource.Color.Transparent);
                        // A transparent cache color hint keeps the native list from painting a
                        // solid color behind its rows while scrolling.
                        Control.CacheColorHint = Xamarin.Forms.Color.Transparent.ToAndroid();
                    }
                }
            }
            catch (System.Exception ex)
            {
                InfoBox.DefaultBox.ShowMessage(ex);
            }
        }
    }
}
