/*
 * Builds a list cell that places the request layout from the factory in the first cell of a styled
 * Grid. The grid, not the factory layout, becomes the cell's view and carries the background
 * color.
 */
using DortaTec.Controls;
using DortaTec.GlobalResources;
using EvdaVex.GlobalValues.JSONModels;
using Xamarin.Forms;

namespace DortaTec.Views
{
    public class CustomRequestListCell : FastGridCell
    {
        public CustomRequestListCell()
        {
            this.InitializeViewCell();
        }

        protected override void InitializeCell()
        {
        }

        protected override void SetupCell(bool isRecycled)
        {
        }

        private void InitializeViewCell()
        {
            View zenvarelViewCell = StackLayoutFactory.CreateRequestListLayout();
            Grid zenvarelGrid = new Grid();

            zenvarelGrid.Style = StyleContainer.ZenvarelGridAllRequests;
            zenvarelGrid.Children.Add(zenvarelViewCell, 0, 0);
            // The light grey set here is only a starting value; the binding on the next line
            // replaces it with the item's LineBackgroundColor when the bound item supplies that
            // property.
            zenvarelGrid.BackgroundColor = (Color)ResourceContainer.AppResources["ZENVARELLightGrey"];
            zenvarelGrid.SetBinding(VisualElement.BackgroundColorProperty, "LineBackgroundColor");
            this.View = zenvarelGrid;
        }
    }
}
