/*
 * ListView subclass that keeps the caching strategy it was built with and exposes public methods
 * for raising the refresh and binding-context-changed notifications from outside the class.
 */
using Xamarin.Forms;

namespace DortaTec.Views
{
    public class CustomEventListView : ListView
    {
        public CustomEventListView(ListViewCachingStrategy strategy) : base(strategy)
        {
            this.ViewStrategy = strategy;
        }

        public void SendRefresh()
        {
            this.SendRefreshing();
        }

        public void SendBindingChanged()
        {
            this.OnBindingContextChanged();
        }

        public ListViewCachingStrategy ViewStrategy { get; private set; }
    }
}
