/*
 * Carries what a view model needs to open a dialog: whether it is a plain message dialog, its hint
 * text and its caption. All three are fixed at construction, and ToString returns the hint.
 */
using System;

namespace DortaTec.ViewModels
{
    public class OpenDialogEventArgs : EventArgs
    {
        public OpenDialogEventArgs(bool isMessageDialog, string hintText, string captionText)
        {
            this.IsMessageDialog = isMessageDialog;
            this.HintText = hintText;
            this.CaptionText = captionText;
        }

        public bool IsMessageDialog { get; private set; }
        public string HintText { get; private set; }
        public string CaptionText { get; private set; }

        public override string ToString()
        {
            return HintText;
        }
    }
}
