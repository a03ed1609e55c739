/*
 * Runs a single carousel page that moves through its first four child pages on a timer and titles
 * each child with localized text. The timer's Elapsed handler stops the timer, queues the page
 * switch on the main thread, and restarts the timer only while the static TimerEnabled flag is
 * true. OnAppearing subscribes to Elapsed and starts the timer, and OnDisappearing unsubscribes
 * and stops it, so rotation runs only while the page is shown. Construction also asks for each
 * device permission that is not yet granted, without waiting for the answers.
 */
using System;
using System.Timers;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using EvdaVex.TorleLixBase;
using DortaTec.GlobalResources;
using DortaTec.Services;
using DortaTec.Interfaces;
using DortaTec.ViewModels;

namespace DortaTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : CarouselPage, IDisposable, ITranslator
    {
        /// <summary>
        /// Holds the one page; it is built on first read of MainPageInstance and kept from then on.
        /// </summary>
        private static MainPage instance;
        /// <summary>
        /// The interval is read from the "Global.TabbedTimer" setting, which defaults to 10000 ms
        /// (ten seconds per page).
        /// </summary>
        private Timer timer = new Timer();
        private bool disposed = false;

        private MainPage()
        {
            TimerEnabled = true;
            // Must run before StartTranslate, because the XAML fills Children and StartTranslate
            // walks them.
            InitializeComponent();

            Translator.Instance.RegisterPageForTranslate(this);

            StartTranslate();

            timer.Interval = Settings.Instance.GetInteger("Global.TabbedTimer", 10000);
            BackgroundColor = (Color)ResourceContainer.AppResources["ZENVARELWhite"];
            // PermissionCheck is async void, so the constructor returns before any permission
            // prompt is answered.
            PermissionCheck();
        }

        public static MainPage MainPageInstance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MainPage();
                }
                return instance;
            }
        }

        /// <summary>
        /// Static, so it is shared by every use of the page; setting it false stops rotation after
        /// the next tick because that tick does not restart the timer.
        /// </summary>
        public static bool TimerEnabled { get; set; }

        /// <summary>
        /// An auto-property does not notify on its own, so OnCurrentPageChanged raises
        /// PropertyChanged for it by hand.
        /// </summary>
        public string PageTitle { get; set; }
        public Color PageBackgroundColor { get; set; }

        public void StartTranslate()
        {
            // Every child must be a ContentPage, or the foreach cast throws.
            foreach (ContentPage page in Children)
            {
                page.BackgroundColor = (Color)ResourceContainer.AppResources["ZENVARELWhite"];
                // The text key is the child's AutomationId plus ".Title", so a child with
                // AutomationId "Home" reads "Home.Title".
                page.Title = ResourceContainer.GetDeviceText(page.AutomationId + ".Title");
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected override void OnAppearing()
        {
            DependencyService.Get<IKeyboardHelper>().HideKeyboard();

            try
            {
                // The handler is added on each appearance and removed in OnDisappearing, so it is
                // subscribed only once per show.
                timer.Elapsed += TimerElapsed;
                timer.Start();
            }
            catch (Exception ex)
            {
                // After Dispose the timer is disposed, so Start throws. A new timer replaces it,
                // and disposed is cleared so a later Dispose disposes it again.
                InfoBox.DefaultBox.ShowMessage(ex);

                timer = new Timer() { Interval = Settings.Instance.GetInteger("Global.TabbedTimer", 10000) };
                timer.Elapsed += TimerElapsed;
                timer.Start();
                disposed = false;
            }

            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Stops rotation while the page is hidden; OnAppearing starts the same timer again.
            timer.Elapsed -= TimerElapsed;
            timer.Stop();
        }

        protected virtual void Dispose(bool disposing)
        {
            // Repeated Dispose calls do nothing once the flag is set; OnAppearing clears it when
            // it builds a new timer.
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                if (timer != null)
                {
                    timer.Elapsed -= TimerElapsed;
                    timer.Stop();
                    timer.Dispose();
                }
            }

            disposed = true;
        }

        protected override void OnCurrentPageChanged()
        {
            base.OnCurrentPageChanged();

            // The title update is queued on the main thread, and PageTitle listeners are told of
            // the change afterwards.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                this.Title = CurrentPage.Title;
                PageTitle = CurrentPage.Title;
                OnPropertyChanged("PageTitle");
            });
        }

        private async void PermissionCheck()
        {
            try
            {
                // Each permission is checked and, if not granted, requested in turn. Any exception
                // stops the remaining checks and goes to the catch.
                if (await CrossPermissions.Current.CheckPermissionStatusAsync<CalendarPermission>() != PermissionStatus.Granted)
                {
                    await CrossPermissions.Current.RequestPermissionAsync<CalendarPermission>();
                }

                if (await CrossPermissions.Current.CheckPermissionStatusAsync<CameraPermission>() != PermissionStatus.Granted)
                {
                    await CrossPermissions.Current.RequestPermissionAsync<CameraPermission>();
                }

                if (await CrossPermissions.Current.CheckPermissionStatusAsync<LocationPermission>() != PermissionStatus.Granted)
                {
                    await CrossPermissions.Current.RequestPermissionAsync<LocationPermission>();
                }

                if (await CrossPermissions.Current.CheckPermissionStatusAsync<LocationAlwaysPermission>() != PermissionStatus.Granted)
                {
                    await CrossPermissions.Current.RequestPermissionAsync<LocationAlwaysPermission>();
                }

                if (await CrossPermissions.Current.CheckPermissionStatusAsync<LocationWhenInUsePermission>() != PermissionStatus.Granted)
                {
                    await CrossPermissions.Current.RequestPermissionAsync<LocationWhenInUsePermission>();
                }

                if (await CrossPermissions.Current.CheckPermissionStatusAsync<MediaLibraryPermission>() != PermissionStatus.Granted)
                {
                    await CrossPermissions.Current.RequestPermissionAsync<MediaLibraryPermission>();
                }

                if (await CrossPermissions.Current.CheckPermissionStatusAsync<MicrophonePermission>() != PermissionStatus.Granted)
                {
                    await CrossPermissions.Current.RequestPermissionAsync<MicrophonePermission>();
                }

                if (await CrossPermissions.Current.CheckPermissionStatusAsync<StoragePermission>() != PermissionStatus.Granted)
                {
                    await CrossPermissions.Current.RequestPermissionAsync<StoragePermission>();
                }
            }
            catch (Exception ex)
            {
                InfoBox.DefaultBox.ShowMessage(ex);
            }
        }

        private void MainPageCurrentPageChanged(object sender, EventArgs e)
        {
        }

        private void TimerElapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // System.Timers raises Elapsed on a pool thread, so stopping first keeps another
                // tick from firing while this switch waits for the main thread.
                timer.Stop();

                Device.BeginInvokeOnMainThread(() =>
                {
                    // With no current page the carousel starts at the first child. Otherwise it
                    // goes 0→1→2→3→0, so from Children[2] it moves to Children[3]. If the current
                    // page is not one of the first four children, nothing changes.
                    if (CurrentPage == null)
                    {
                        CurrentPage = Children[0];
                    }
                    else
                        if (CurrentPage == Children[0])
                    {
                        CurrentPage = Children[1];
                    }
                    else
                            if (CurrentPage == Children[1])
                    {
                        CurrentPage = Children[2];
                    }
                    else
                                if (CurrentPage == Children[2])
                    {
                        CurrentPage = Children[3];
                    }
                    else
                                    if (CurrentPage == Children[3])
                    {
                        CurrentPage = Children[0];
                    }
                });
            }
            finally
            {
                // Runs even if queuing the switch throws, so rotation goes on while TimerEnabled
                // is true.
                if (TimerEnabled)
                {
                    timer.Start();
                }
            }
        }
    }
}
