/*
 * Overrides the renderer for Xamarin.Forms SwipeView on Android and reports touch handling. Each
 * motion event that reaches the security filter, generic-motion or touch callback shows an InfoBox
 * message naming the callback and the event's action, and then the base renderer's result is
 * returned unchanged.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System;
using System.ComponentModel;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using Debug = System.Diagnostics.Debug;

using DortaTec.Services;
using DortaTec.Renderer.Droid;

[assembly: ExportRenderer(typeof(global::Xamarin.Forms.SwipeView), typeof(CustomSwipeViewRenderer))]
namespace DortaTec.Renderer.Droid
{
    public class CustomSwipeViewRenderer : SwipeViewRenderer
    {
        public CustomSwipeViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.SwipeView> e)
        {
            base.OnElementChanged(e);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
        }

        public override bool OnFilterTouchEventForSecurity(MotionEvent e)
        {
            // Runs before the touch callback for the same event, so one tap can raise several
            // messages, one per callback for each action such as Down and Up.
            LogMotionEvent("OnFilterTouchEventForSecurity", e);
            return base.OnFilterTouchEventForSecurity(e);
        }

        public override bool OnGenericMotionEvent(MotionEvent e)
        {
            LogMotionEvent("OnGenericMotionEvent", e);
            return base.OnGenericMotionEvent(e);
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            LogMotionEvent("OnTouchEvent", e);
            return base.OnTouchEvent(e);
        }


        void LogMotionEvent(string name, MotionEvent e)
        {
            // Gives text such as "SwipeView --> OnTouchEvent  - Down" under the fixed title
            // MESSAGE.
            InfoBox.DefaultBox.ShowMessage(String.Format("SwipeView --> {0}  - {1}", name, e.Action.ToString()), "MESSAGE");
        }
    }
}
