/*
 * Builds a list cell from the comments layout factory and forwards left and right swipes on it to
 * two static events. The constructor creates one swipe recognizer per direction, builds the view,
 * then attaches both recognizers to the root StackLayout, its children and its grandchildren.
 * Because the events are static, a subscriber hears swipes from every cell of this type, and
 * handlers receive the swiped view as sender rather than the cell.
 */
using DortaTec.Controls;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace DortaTec.Views
{
    public class CustomCommentsListCell : FastGridCell
    {
        /// <summary>
        /// Static events keep their handlers' targets referenced until those handlers are removed.
        /// </summary>
        public static event System.EventHandler<SwipedEventArgs> OnRightSwiped;
        public static event System.EventHandler<SwipedEventArgs> OnLeftSwiped;
        SwipeGestureRecognizer swipeLeft;
        SwipeGestureRecognizer swipeRight;

        public CustomCommentsListCell()
        {
            swipeLeft = new SwipeGestureRecognizer { Direction = SwipeDirection.Left };
            swipeLeft.Swiped += SwipeLeftSwiped;
            swipeRight = new SwipeGestureRecognizer { Direction = SwipeDirection.Right };
            swipeRight.Swiped += SwipeRightSwiped;
            this.InitializeViewCell();
            // Must run after InitializeViewCell because it walks this.View; if the factory's root
            // is not a StackLayout, no recognizer is attached at all.
            this.SetGestureRecognizers();
        }

        private void SwipeRightSwiped(object sender, SwipedEventArgs e)
        {
            OnRightSwiped?.Invoke(sender, e);
        }

        private void SwipeLeftSwiped(object sender, SwipedEventArgs e)
        {
            OnLeftSwiped?.Invoke(sender, e);
        }

        protected override void InitializeCell()
        {
        }

        protected override void SetupCell(bool isRecycled)
        {
        }

        private void SetGestureRecognizers()
        {
            if (this.View is StackLayout stackLayout)
            {
                this.ManipulateGestureRecognizers(stackLayout);
                // Only two levels below the root are covered; views nested deeper get no swipe
                // recognizers.
                foreach (var child in stackLayout.Children)
                {
                    this.ManipulateGestureRecognizers(child);
                    if (child is StackLayout childStackLayout)
                    {
                        foreach (var subchild in childStackLayout.Children)
                        {
                            this.ManipulateGestureRecognizers(subchild);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds the same two recognizer instances to each view passed in, so one recognizer object
        /// is shared by several views.
        /// </summary>
        private void ManipulateGestureRecognizers(View view)
        {
            List<SwipeGestureRecognizer> swipeGestureRecognizers = new List<SwipeGestureRecognizer>();
            swipeGestureRecognizers.Add(this.swipeLeft);
            swipeGestureRecognizers.Add(this.swipeRight);
            foreach (var item in swipeGestureRecognizers)
            {
                view.GestureRecognizers.Add(item);
            }
        }

        private void InitializeViewCell()
        {
            View zenvarelViewCell = StackLayoutFactory.CreateCommentsListLayout();
            // The background follows the bound item's LineBackgroundColor property.
            zenvarelViewCell.SetBinding(VisualElement.BackgroundColorProperty, "LineBackgroundColor");
            this.View = zenvarelViewCell;
        }
    }
}
