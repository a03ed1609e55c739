/*
 * Builds a grid cell whose view comes from StackLayoutFactory.CreateRequestLayout in the
 * constructor, with empty InitializeCell and SetupCell overrides. A static CellClicked event
 * carries click notifications raised through OnCellClick.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using DortaTec.Controls;

namespace DortaTec.Views
{
    [Preserve(AllMembers = true)]
    public class CustomRequestCell : FastGridCell, IDisposable
    {
        bool disposedValue;
        public CustomRequestCell()
        {
            InitializeViewCell();
        }

        /// <summary>
        /// Static, so one subscription hears clicks raised for every cell, with whatever sender
        /// OnCellClick is given.
        /// </summary>
        public static event EventHandler CellClicked;
        public static void OnCellClick(object sender)
        {
            CellClicked?.Invoke(sender, EventArgs.Empty);
        }



        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                // Set once, so later Dispose calls skip this block.
                disposedValue = true;
            }
        }

        protected override void InitializeCell()
        {

        }

        protected override void SetupCell(bool isRecycled)
        {

        }

        void InitializeViewCell()
        {
            var requestViewContainer = StackLayoutFactory.CreateRequestLayout();
            // Assigned once per instance; SetupCell leaves it unchanged on recycling.
            View = requestViewContainer;

        }
    }
}
