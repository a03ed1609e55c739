/*
 * Builds a grid cell whose view is a framed, grey-backed stack holding one bold label bound to the
 * Key property of the cell's binding context. The whole view is created in an action queued to the
 * main thread, so View may still be unset when the constructor returns. InitializeCell and
 * SetupCell do nothing, so new and recycled cells get the same layout.
 */
using Xamarin.Forms;



namespace DortaTec.Controls
{
	public class GridViewXamlCell : FastGridCell
	{

		Label keyLabel;


		public GridViewXamlCell()
		{
			Device.BeginInvokeOnMainThread(() =>
			{

				keyLabel = new Label
				{
					Style = GlobalResources.StyleContainer.ZenvarelLabelOverviewBold,
					FontSize = 14,
					HorizontalOptions = LayoutOptions.Start,
					VerticalOptions = LayoutOptions.Start
				};

				keyLabel.SetBinding(Label.TextProperty, "Key");

				var layout = new StackLayout
				{
					Margin = new Thickness(0, 2, 0, 2),
					Orientation = StackOrientation.Vertical,
					VerticalOptions = LayoutOptions.CenterAndExpand,
					HorizontalOptions = LayoutOptions.Start,
					Children = { keyLabel }
				};

				var frame = new Frame
				{
					Style = GlobalResources.StyleContainer.ZenvarelDetailPageGroupFrame,
					Margin = new Thickness(0, 0, 0, 0),
					BorderColor = Color.Transparent,
					Content = layout,
					BackgroundColor = (Color)GlobalResources.ResourceContainer.AppResources["ZENVARELGrey20"]

				};

				this.View = frame;
			});
		}

		protected override void InitializeCell()
		{

		}

		protected override void SetupCell(bool isRecycled)
		{

		}
	}
}
