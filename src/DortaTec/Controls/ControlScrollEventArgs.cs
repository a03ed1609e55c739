using System;

namespace DortaTec.Controls
{
	/// <summary>
	/// Carries how far an element scrolled and where it stands now.
	/// </summary>
	public class ControlScrollEventArgs : EventArgs
	{
		public ControlScrollEventArgs(float delta, float currentY)
		{
			Delta = delta;
			CurrentY = currentY;
		}

		public float Delta { get; }

		public float CurrentY { get; }
	}
}
