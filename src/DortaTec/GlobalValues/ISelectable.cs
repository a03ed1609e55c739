/*
 * Requires a readable and writable bool IsSelected property.
 */
namespace DortaTec.GlobalValues
{
	public interface ISelectable
	{
		bool IsSelected { get; set; }
	}
}
