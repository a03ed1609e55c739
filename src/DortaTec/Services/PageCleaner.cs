using System;
using Xamarin.Forms;
namespace DortaTec.Services
{
    /// *************************************************************
    /// <summary>
    /// The static <seealso cref="PageCleaner"/> only facilities
    /// <para>- Changes the visible page of the app without memory junk.</para>
    /// <para>- Close the actual visible page.</para>
    /// </summary>
    /// *************************************************************
    public static class PageCleaner
    {
        #region Methods

        /// ************************************************************
        /// <summary>
        /// Clears all old navigation stack pages and replace with a new one.
        /// </summary>
        /// *************************************************************
        public static async void ClearNavigationStack(Page actualPage, Page newPage, bool asMain=false)
        {
            // Any failure while rebuilding the stack is shown to the user instead of being thrown
            // to the caller.
            try
            {
                // Older pages are removed only when the passed page is itself a NavigationPage; its
                // root page cannot be removed and stays. For any other page the stack is left as it
                // is and the new page is still shown.
                foreach (Page page in actualPage.Navigation.NavigationStack)
                {
                    if (page != actualPage && page != (actualPage as NavigationPage)?.RootPage)
                    {
                        NavigationPage np = actualPage as NavigationPage;
                        if (np != null)
                            np.Navigation.RemovePage(page);
                    }
                }
                // By default the new page is pushed, wrapped in its own NavigationPage. With
                // asMain it replaces the application root instead, which drops the whole old
                // stack.
                if (!asMain)
                {
                    NavigationPage newNavigationPage = new NavigationPage(newPage);
                    await actualPage.Navigation.PushAsync(newNavigationPage);
                }
                else
                {
                    Application.Current.MainPage = newPage;
                }
            }
            catch (Exception exp)
            {
                InfoBox.DefaultBox.ShowMessage(exp);
            }    
        }

        /// ************************************************************
        /// <summary>
        /// Closes the navigation page asynchronous.
        /// </summary>
        /// *************************************************************
        public static void CloseNavigationPage(Page actualPage)
        {
            // Navigation has to run on the UI thread, so the pop is queued there. Exceptions
            // inside the queued action are shown by InfoBox and never reach the caller.
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    await actualPage.Navigation.PopAsync();
                }
                catch (Exception exp)
                {
                    InfoBox.DefaultBox.ShowMessage(exp);
                }
            });
        }
        #endregion

    }
}
