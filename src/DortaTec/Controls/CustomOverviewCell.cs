/*
 * Supplies the list cell for the overview list, whose view comes from
 * StackLayoutFactory.CreateGridLayout. When the cell is bound to a grouping of OverviewViewModel,
 * it rebinds itself to that group's key. Two static events let any code raise a child click or an
 * item click without holding a cell reference.
 */
using System;
using System.Linq;
using System.Windows.Input;
using DortaTec.ViewModels;
using DortaTec.Views;
using Xamarin.Forms;

namespace DortaTec.Controls
{
    public class CustomOverviewCell : FastGridCell
    {
        /// <summary>
        /// Static, so handlers attached here are shared by every cell instance and stay attached
        /// until removed, independent of any one cell.
        /// </summary>
        public static event EventHandler ChildClicked;

        public static event EventHandler ItemClicked;

        public static void OnChildClick(object sender) {
            ChildClicked?.Invoke(sender, EventArgs.Empty);
        }

        public static void OnItemClicked(object sender) {
            ItemClicked?.Invoke(sender, EventArgs.Empty);
        }

        public CustomOverviewCell() {
            InitializeViewCell();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Assigning BindingContext inside this override raises the change again. On that
            // second pass the context is an OverviewViewModel, not a grouping, so the pattern
            // fails and the re-entry stops there. A null key leaves the grouping itself as the
            // context.
            if (BindingContext is IGrouping<OverviewViewModel, OverviewViewModel> data) {
                OverviewViewModel item = data.Key;

                if (item != null) {
                    BindingContext = item;
                }
            }
        }

        protected override void InitializeCell()
        {

        }

        protected override void SetupCell(bool isRecycled)
        {

        }

        void InitializeViewCell() {
            View stackLayout = StackLayoutFactory.CreateGridLayout();

            View = stackLayout;
        }
    } 
}
