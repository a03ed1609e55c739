/*
 * Carries a busy-state change for an event: whether work is in progress, the message to show with
 * it and the object that reported it, all fixed at construction and read-only afterwards.
 */
using System;

namespace DortaTec.ViewModels
{
    /// <summary>
    /// 
    /// </summary>
    public class ChangeBusyEventArgs : EventArgs
    {
        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="isBusy"></param>
        /// <param name="messageText"></param>
        public ChangeBusyEventArgs(object sender, bool isBusy, string messageText)
        {
            IsBusy = isBusy;
            MessageText = messageText;
            Sender = sender;
        }

        /// <summary>
        /// 
        /// </summary>
        public bool IsBusy { get; private set; }

        /// <summary>
        /// 
        /// </summary>
        public string MessageText { get; private set; }

        /// <summary>
        /// 
        /// </summary>
        public object Sender { get; private set; }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // The message text alone stands for the object as a string, so a null message gives
            // null here.
            return MessageText;
        }
    }
}
