/*
 * Grid cell that builds its alarm row once, in the constructor, from the shared alarm layout. Its
 * background starts white and then follows the bound LineBackgroundColor. The cell is disabled,
 * and its recycling hooks do nothing.
 */
using DortaTec.Controls;
using DortaTec.GlobalResources;
using EvdaVex.GlobalValues.JSONModels;
using Xamarin.Forms;

namespace DortaTec.Views
{
    public class CustomAlarmCell : FastGridCell
    {
        #region Constructors

        public CustomAlarmCell()
        {
            InitializeViewCell();
        }

        #endregion

        #region FastGridCell

        protected override void InitializeCell()
        { }

        protected override void SetupCell(bool isRecycled)
        { }

        #endregion FastGridCell

        #region Methods

        private void InitializeViewCell()
        {
            View view = StackLayoutFactory.CreateAlarmLayout();
            view.BackgroundColor = (Color)ResourceContainer.AppResources["ZENVARELWhite"];
            // The binding takes over from the white set just above once the row's binding context
            // has LineBackgroundColor.
            view.SetBinding(VisualElement.BackgroundColorProperty, "LineBackgroundColor");
            view.IsEnabled = false;
            View = view;
        }

        #endregion
    }
}
