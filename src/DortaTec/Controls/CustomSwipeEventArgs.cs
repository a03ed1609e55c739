using System;
using System.Drawing;
using Xamarin.Forms;

namespace DortaTec.Controls
{
	/// <summary>
	/// A swipe on the native list, from (X1, Y1) to (X2, Y2), with the bounds of the cell it is tested against.
	/// </summary>
	public class CustomSwipeEventArgs : EventArgs
	{
		public CustomSwipeEventArgs(float x1, float y1, float x2, float y2, SwipeDirection direction)
		{
			X1 = x1;
			Y1 = y1;
			X2 = x2;
			Y2 = y2;
			Direction = direction;
		}

		public float X1 { get; }

		public float Y1 { get; }

		public float X2 { get; }

		public float Y2 { get; }

		public SwipeDirection Direction { get; }

		public RectangleF ViewCellObjectBounds { get; set; }
	}
}
