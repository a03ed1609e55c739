/*
 * Scroll start, stop and move events with raise methods; moves pass delta and current Y.
 */
using System;

namespace DortaTec.Controls
{
	public interface IScrollAwareElement
	{
		event EventHandler OnStartScroll;
		event EventHandler OnStopScroll;
		event EventHandler<ControlScrollEventArgs> OnScroll;
		void RaiseOnScroll(float delta, float currentY);
		void RaiseOnStartScroll();
		void RaiseOnStopScroll();
	}
}
