using Xamarin.Forms;

namespace DortaTec.Controls
{
    /// <summary>
    /// List shown as a grid whose columns are at least MinItemWidth wide.
    /// </summary>
    public class GridView : ListView
    {
        public static readonly BindableProperty MinItemWidthProperty = BindableProperty.Create(nameof(MinItemWidth), typeof(double), typeof(GridView), 0d);

        public double MinItemWidth
        {
            get { return (double)GetValue(MinItemWidthProperty); }
            set { SetValue(MinItemWidthProperty, value); }
        }
    }
}
