/*
 * Lets callers reload a grid's data or scroll to an indexed item.
 */
namespace DortaTec.Controls
{
	public interface IGridViewProvider
	{
		void ReloadData();
		void ScrollToItemWithIndex(int index, bool animated);
	}
}
