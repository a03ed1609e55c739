/*
 * Returns a RectangleF of coordinates for a view passed as object.
 */
using System.Drawing;

namespace DortaTec.Controls
{
	public interface ILocationFetcher
	{
		RectangleF GetCoordinates(object view);
	}
}
