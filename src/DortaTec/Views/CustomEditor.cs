/*
 * An Editor that measures itself again on every text change, so its size follows the content, and
 * that carries two bindable properties, CellType and BorderColor, which styles and bindings can
 * set.
 */
using DortaTec.ViewModels;
using Xamarin.Forms;
namespace DortaTec.Views
{
    public class CustomEditor : Editor
    {
        public static readonly BindableProperty CellTypeProperty = BindableProperty.Create("CellType", typeof(RequestLineType), typeof(CustomEditor));
        
        public CustomEditor()
        {
            this.TextChanged += (sender, e) =>
            {
                this.InvalidateMeasure();
            };
        }
        public RequestLineType CellType
        {
            get => (RequestLineType)GetValue(CellTypeProperty);
            set => SetValue(CellTypeProperty, value);
        }

        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create("BorderColor", typeof(Color), typeof(CustomEditor));

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        /// <summary>
        /// Besides measuring again, it signals a native size change to the base element, so the
        /// layout can take the new size.
        /// </summary>
        public void Invalidate()
        {
            this.InvalidateMeasure();
            base.NativeSizeChanged();
        }
    }
}
