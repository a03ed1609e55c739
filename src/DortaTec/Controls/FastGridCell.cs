using Xamarin.Forms;

namespace DortaTec.Controls
{
    /// <summary>
    /// Base of the list and grid cells: the view is built once (InitializeCell), rebound when the
    /// cell is reused (SetupCell) and told its size (OnSizeChanged).
    /// </summary>
    public abstract class FastGridCell : ViewCell
    {
        protected abstract void InitializeCell();

        protected abstract void SetupCell(bool isRecycled);

        public virtual void OnSizeChanged(Size size)
        {
        }
    }
}
