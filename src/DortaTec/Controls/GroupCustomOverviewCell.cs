/*
 * Turns the overview cell into a tappable group header. The base constructor first sets a grid
 * layout, then this constructor replaces View with the group overview layout and attaches a tap
 * recognizer. A tap raises the static ItemTapped event with the cell as sender and the current
 * BindingContext as both group and item.
 */
using System;
using DortaTec.Views;
using Xamarin.Forms;

namespace DortaTec.Controls
{
    public class GroupCustomOverviewCell : CustomOverviewCell
    {
        public static event EventHandler<ItemTappedEventArgs> ItemTapped;

        public GroupCustomOverviewCell() {
            InitializeViewCell();
        }

        /// <summary>
        /// Private, so this hides the base method of the same name rather than overriding it; both
        /// run, the base one first.
        /// </summary>
        void InitializeViewCell() {
            View stackLayout = StackLayoutFactory.CreateGridGroupOverviewLayout();

            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += TapGestureRecognizerTapped;
            stackLayout.GestureRecognizers.Add(tapGestureRecognizer);

            View = stackLayout;
        }

        void TapGestureRecognizerTapped(object sender, EventArgs e) {
            ItemTappedEventArgs itemTappedEventArgs = new ItemTappedEventArgs(BindingContext, BindingContext, -1);
            ItemTapped?.Invoke(this, itemTappedEventArgs);
        }
    }
}
