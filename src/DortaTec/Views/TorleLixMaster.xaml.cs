/*
 * Builds the side-menu page in code. A green-backed stack holds a header image, a logo and four
 * settings labels, and below it a list of entries bound to the view model's MenuItems. The
 * constructor creates the list, binds the view model and lays out the controls. It then fills icon
 * and text for entries 0–4 from AppResources and assigns page types to entries 0–3. The list is
 * exposed through the ListView property, and GetFirstMenuEntry returns entry 0.
 */
using Xamarin.Forms;
using DortaTec.Interfaces;
using DortaTec.ViewModels;
using DortaTec.GlobalResources;
using EvdaVex;
using DortaTec.Controls;
using Xamarin.Forms.Xaml;

namespace DortaTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class TorleLixMaster : ContentPage, ITranslator
    {
        /// <summary>
        /// Serves as the page's BindingContext and the source of MenuItems. StartTranslate indexes
        /// up to entry 4, so MenuItems must hold at least five entries.
        /// </summary>
        TorleLixMasterViewModel viewModel;
        ListView menuItemsListView;

        Image backGroundImage;
        Image zenvarelImage;
        Label userName;
        Label serverName;
        Label languageName;
        Label version;

        StackLayout mainStack;

        /// <summary>
        /// Upper bound on the header image width. It is also the request width of each menu row and
        /// of the whole page stack.
        /// </summary>
        int maxWidthMenu = 325;

        public TorleLixMaster()
        {
            menuItemsListView = new ListView();

            // The page's BindingContext flows down to menuItemsListView once the list is part of
            // Content, and that is where its MenuItems binding resolves.
            BindingContext = viewModel = new TorleLixMasterViewModel();

            CreateControls();

            ListView = menuItemsListView;

            Title = ResourceContainer.AppResources["Menu.Title.Text"].ToString();

            IconImageSource = ImageSource.FromFile(ResourceContainer.AppResources["Icon.Menu"].ToString());

            StartTranslate();
            SetNavigation();
        }

        public ListView ListView { get; set; }

        /// <summary>
        /// Rewrites icon and text of entries 0–4 from the current AppResources, so a later call
        /// relabels the menu. This applies only to the list entries; the header labels built in
        /// CreateControls are not touched.
        /// </summary>
        public void StartTranslate()
        {
            viewModel.MenuItems[0].Icon = ResourceContainer.AppResources["Menu.Overview.Icon"].ToString();
            viewModel.MenuItems[1].Icon = ResourceContainer.AppResources["Menu.Request.Icon"].ToString();
            viewModel.MenuItems[2].Icon = ResourceContainer.AppResources["Menu.Profile.Icon"].ToString();
            viewModel.MenuItems[3].Icon = ResourceContainer.AppResources["Menu.ServerSettings.Icon"].ToString();
            viewModel.MenuItems[4].Icon = ResourceContainer.AppResources["Menu.Logout.Icon"].ToString();

            viewModel.MenuItems[0].Text = ResourceContainer.AppResources["Menu.Overview.Text"].ToString();
            viewModel.MenuItems[1].Text = ResourceContainer.AppResources["Menu.Request.Text"].ToString();
            viewModel.MenuItems[2].Text = ResourceContainer.AppResources["Menu.Profile.Text"].ToString();
            viewModel.MenuItems[3].Text = ResourceContainer.AppResources["Menu.ServerSettings.Text"].ToString();
            viewModel.MenuItems[4].Text = ResourceContainer.AppResources["Menu.Logout.Text"].ToString();
        }

        public ViewModels.MenuItem GetFirstMenuEntry()
        {
            return viewModel.MenuItems[0];
        }

        /// <summary>
        /// Entry 4 gets no NavigationDestination here, so it keeps whatever value the view model
        /// gave it.
        /// </summary>
        void SetNavigation() {
            viewModel.MenuItems[0].NavigationDestination = typeof(OverviewPage);
            viewModel.MenuItems[1].NavigationDestination = typeof(AllRequestsPage);
            viewModel.MenuItems[2].NavigationDestination = typeof(ProfilePage);
            viewModel.MenuItems[3].NavigationDestination = typeof(SettingsPage);
        }

        void CreateControls() {
            // The platform status bar height becomes the header image's top margin, so the image
            // starts below the status bar.
            int statusBarHeight = DependencyService.Get<IStatusBar>().GetHeight();

            // Integer math, dividing first: a screen width of 360 gives 360/6=60, then 60*5=300. A
            // width of 400 gives 66*5=330, which is capped to 325 below.
            int itemWidth = App.ScreenWidth / 6 * 5;

            if (itemWidth > maxWidthMenu) {
                itemWidth = maxWidthMenu;
            }

            // Height follows a 1.8:1 ratio with a floor of 150. A width of 300 gives
            // (int)166.6=166. A width of 250 gives 138, which is raised to 150.
            int itemHeight = (int)(itemWidth / 1.8);

            if (itemHeight < 150) {
                itemHeight = 150;
            }

            backGroundImage = new Image { Source = ImageSource.FromFile(ResourceContainer.AppResources["Menu.Header.Image"].ToString()), Aspect = Aspect.AspectFill };
            backGroundImage.WidthRequest = itemWidth;
            backGroundImage.HeightRequest = itemHeight;
            backGroundImage.Margin = new Thickness(0, statusBarHeight, 0, 0);
            zenvarelImage = new Image();
            zenvarelImage.HorizontalOptions = LayoutOptions.StartAndExpand;
            zenvarelImage.VerticalOptions = LayoutOptions.StartAndExpand;
            zenvarelImage.Source = ImageSource.FromFile(ResourceContainer.AppResources["Splash.TorleLix"].ToString());
            zenvarelImage.HeightRequest = 65;
            zenvarelImage.Aspect = Aspect.AspectFit;
            // In the vertical stack, a negative top margin of one header height pulls the logo up
            // over the header image, so its top lines up with the image's top.
            zenvarelImage.Margin = new Thickness(4, -1 * itemHeight, 0, 0);
            // These four texts are read once from Settings.Instance at construction and are not
            // refreshed later.
            userName = new Label { Style = StyleContainer.ZenvarelLabelMenuWhite, Text = EvdaVex.TorleLixBase.Settings.Instance.GetUserNameInfo(), Margin = new Thickness(15, 0) };
            serverName = new Label { Style = StyleContainer.ZenvarelLabelMenuWhite, Text = EvdaVex.TorleLixBase.Settings.Instance.GetServerNameInfo(), Margin = new Thickness(15, 0) };
            languageName = new Label { Style = StyleContainer.ZenvarelLabelMenuWhite, Text = EvdaVex.TorleLixBase.Settings.Instance.GetLanguageInfo(), Margin = new Thickness(15, 0) };
            version = new Label { Style = StyleContainer.ZenvarelLabelMenuWhite, Text = EvdaVex.TorleLixBase.Settings.Instance.GetVersionInfo(), Margin = new Thickness(15, 0, 0, 0) };

            StackLayout stackLayout = new StackLayout() {
                BackgroundColor = (Color)ResourceContainer.AppResources["ZENVARELGreen"],
                Margin = new Thickness(0, 25, 0, 0),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Padding = new Thickness(0, 0), 
                Children = { backGroundImage, zenvarelImage, userName, serverName, languageName, version }
            };

            // The grid has four fixed columns and five 40-unit rows but never gets children. As
            // the list header, it only reserves empty space above the entries.
            ColumnDefinitionCollection columnDefinitionCollection = new ColumnDefinitionCollection();
            columnDefinitionCollection.Add(new ColumnDefinition
            {
                Width = new GridLength(5)
            });
            columnDefinitionCollection.Add(new ColumnDefinition
            {
                Width = new GridLength(20)
            });
            columnDefinitionCollection.Add(new ColumnDefinition
            {
                Width = new GridLength(40)
            });
            columnDefinitionCollection.Add(new ColumnDefinition
            {
                Width = new GridLength(5)
            });

            RowDefinitionCollection rowDefinitionCollection = new RowDefinitionCollection();
            rowDefinitionCollection.Add(new RowDefinition()
            {
                Height = new GridLength(40)
            });
            rowDefinitionCollection.Add(new RowDefinition()
            {
                Height = new GridLength(40)
            });
            rowDefinitionCollection.Add(new RowDefinition()
            {
                Height = new GridLength(40)
            });
            rowDefinitionCollection.Add(new RowDefinition()
            {
                Height = new GridLength(40)
            });
            rowDefinitionCollection.Add(new RowDefinition()
            {
                Height = new GridLength(40)
            });

            Grid grid = new Grid()
            {
                BackgroundColor = Color.Transparent,
                ColumnDefinitions = columnDefinitionCollection,
                RowDefinitions = rowDefinitionCollection
            };

            grid.BackgroundColor = Color.Transparent;

            // Runs once per row. It builds a 30x30 icon bound to Icon and a label bound to Text,
            // placed side by side in a horizontal stack.
            DataTemplate dataTemplate = new DataTemplate(() =>
            {
                //image
                Image image = new Image() { BackgroundColor = Color.Transparent, WidthRequest = 30, HeightRequest = 30 };
                image.SetBinding(Image.SourceProperty, "Icon");

                //label
                Label label = new Label() { BackgroundColor = Color.Transparent, Style = StyleContainer.ZenvarelLabelMenuBlack, Margin = new Thickness(0, 5) };
                label.SetBinding(Label.TextProperty, "Text");

                //stackview
                StackLayout stackLayout = new StackLayout()
                {
                    BackgroundColor = Color.Transparent,
                    WidthRequest = maxWidthMenu,
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Padding = new Thickness(11, 11, 11, 11),
                    Children = { image, label }
                };

                // This binding replaces the Transparent set in the initializer, so each entry's
                // LineBackgroundColor decides its row color.
                stackLayout.SetBinding(StackLayout.BackgroundColorProperty, "LineBackgroundColor");

                return new ViewCell { View = stackLayout };
            });

            menuItemsListView.BackgroundColor = Color.Transparent;
            menuItemsListView.SeparatorVisibility = SeparatorVisibility.None;
            // Lets each row take its measured height from the template instead of a fixed row
            // height.
            menuItemsListView.HasUnevenRows = true;
            menuItemsListView.Header = grid;
            menuItemsListView.ItemTemplate = dataTemplate;
            // Binds by name to MenuItems on the BindingContext inherited from the page.
            menuItemsListView.SetBinding(ItemsView<Cell>.ItemsSourceProperty, "MenuItems");

            // The green header stack and the list share one vertical stack, 10 units apart. The
            // header stays fixed while the list, together with its empty grid header, scrolls
            // below it.
            mainStack = new StackLayout {
                WidthRequest = maxWidthMenu,
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                Spacing = 10,
                Children = { stackLayout, menuItemsListView }
            };

            
            Content = mainStack;
        }
    }
}
