/*
 * Builds a group header cell with an icon image in the first column and a bold label in the
 * second, bound to the item's Key. Whenever the label raises PropertyChanged, its text is compared
 * with localized header strings from the app resources to choose the icon source. A static
 * ItemTapped event is declared for taps on the cell; the tap handler passes the cell's binding
 * context as both group and item, with index -1.
 */
using DortaTec.Controls;
using DortaTec.GlobalResources;
using System;
using Xamarin.Forms;
using DortaTec.Extensions;

namespace DortaTec.Views
{
    public class GroupRequestPageCell : CustomOverviewCell
    {
        public GroupRequestPageCell()
        {
            this.InitializeViewCell();
        }

        public static event EventHandler<ItemTappedEventArgs> ItemTapped;

        private void InitializeViewCell()
        {
            Grid zenvarelGrid = new Grid();
            zenvarelGrid.Style = StyleContainer.ZenvarelGroupGrid;

            Image imgCell = new Image();
            imgCell.Style = StyleContainer.ZenvarelProfileLineImage;

            Label label = new Label();
            label.Style = StyleContainer.ZenvarelLabelMenuBlack;
            label.FontSize = 14;
            label.TextColor = Color.Black;
            label.SetBinding(Label.TextProperty, "Key");
            // Runs for every property change on the label, not only Text, so the header lookup
            // repeats whenever any label property changes.
            label.PropertyChanged += (sender, e) =>
            {
                var source = string.Empty;

                // With empty or null text the image keeps whatever source it already had.
                if (!string.IsNullOrEmpty(label.Text))
                {
                    // The Equipment and State headers both map to the same state icon.
                    if (ResourceContainer.AppResources["NewRequest.Header.Equipment"].ToString() == label.Text)
                    {
                        source = ResourceContainer.AppResources["Request.State.Icon"].ToString();
                    }
                    else if (ResourceContainer.AppResources["NewRequest.Header.ContactData"].ToString() == label.Text)
                    {
                        source = ResourceContainer.AppResources["Request.ContactData.Icon"].ToString();
                    }
                    else if (ResourceContainer.AppResources["NewRequest.Header.State"].ToString() == label.Text)
                    {
                        source = ResourceContainer.AppResources["Request.State.Icon"].ToString();
                    }
                    else if (ResourceContainer.AppResources["NewRequest.Header.Infos"].ToString() == label.Text)
                    {
                        source = ResourceContainer.AppResources["Request.Report.Icon"].ToString();
                    }
                    else if (ResourceContainer.AppResources["NewRequest.Header.Attachments"].ToString() == label.Text)
                    {
                        source = ResourceContainer.AppResources["Request.Attachments.Icon"].ToString();
                    }
                    else if (ResourceContainer.AppResources["NewRequest.Header.Comments"].ToString() == label.Text)
                    {
                        source = ResourceContainer.AppResources["Request.Comment.Icon"].ToString();
                    }
                    else if (ResourceContainer.AppResources["NewRequest.Header.Time"].ToString() == label.Text)
                    {
                        source = ResourceContainer.AppResources["Request.StartTime.Icon"].ToString();
                    }

                    // Example: text equal to the NewRequest.Header.Comments resource gives the
                    // Request.Comment.Icon source; text matching no header leaves source empty,
                    // which clears the image.
                    imgCell.Source = source;
                }
            };

            imgCell.Margin = new Thickness(5, 5, 5, 5);
            label.Margin = new Thickness(5, 5, 5, 5);
            label.FontSize = 14;
            label.FontAttributes = FontAttributes.Bold;

            zenvarelGrid.Children.Add(imgCell, 0, 0);
            zenvarelGrid.Children.Add(label, 1, 0);

            zenvarelGrid.BackgroundColor = (Color)ResourceContainer.AppResources["ZENVARELLightGrey"];
            zenvarelGrid.Margin = new Thickness(0, 0, 0, 0);
            this.View = zenvarelGrid;
        }

        private void TapGestureRecognizerTapped(object sender, EventArgs e)
        {
            ItemTappedEventArgs itemTappedEventArgs = new ItemTappedEventArgs(BindingContext, BindingContext, -1);
            ItemTapped?.Invoke(this, itemTappedEventArgs);
        }
    }
}
