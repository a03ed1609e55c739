/*
 * Requires a readable and writable string ParentBaseId property.
 */
namespace DortaTec.GlobalValues
{
	public interface IParentRegisterable
	{
		string ParentBaseId { get; set; }
	}
}
