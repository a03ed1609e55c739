/*
 * Exposes one BaseViewModel shared by the whole app, created on first read and then cached; every
 * read first initializes the CrossMedia plugin.
 */
using DortaTec.GlobalResources;
using DortaTec.ViewModels;
namespace DortaTec
{
    public static class ViewModelLocator
    {
        static BaseViewModel baseViewModel;
        public static BaseViewModel BaseViewModel
        {
            get
            {
                Plugin.Media.CrossMedia.Current.Initialize();
                return baseViewModel ?? (baseViewModel = new BaseViewModel());
            }
        }
    }
}
