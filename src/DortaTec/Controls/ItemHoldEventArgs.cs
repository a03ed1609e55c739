/*
 * Event data that carries the held item, fixed at construction.
 */
namespace DortaTec.Controls
{
	public class ItemHoldEventArgs
	{
		public ItemHoldEventArgs(object item)
		{
			this.Item = item;
		}

		public object Item { get; }
	}
}
