/*
 * Handles clicks on the page's overlay controls: the note editor, the attachment picker and the
 * record-stop button. Both cancel handlers hide the soft keyboard, queue a main-thread reset of
 * their overlay, and raise their finished callback with an empty string and true. The attachment
 * and stop buttons only raise a callback with a fixed string and false.
 */
using System;

using Xamarin.Forms;

using DortaTec.GlobalResources;
using DortaTec.Interfaces;

namespace DortaTec.Views
{
    public partial class ActivityScreenBase : ContentPage
    {
        private void OnCancelInputClicked(object sender, EventArgs e)
        {
            DependencyService.Get<IKeyboardHelper>().HideKeyboard();

            Device.BeginInvokeOnMainThread(() =>
            {
                absInputEditor.Text = string.Empty;
                absInputEditor.Unfocus();

                BaseModel.IsEditorOn = false;
                inputFrame.IsVisible = false;
                activityStack.IsVisible = false;

                // Restores the editor's placeholder to the resource text while the overlay is
                // hidden.
                absInputEditor.Placeholder = ResourceContainer.AppResources["ProcessDialog.Finished.Text"].ToString();
                inputFrame.IsVisible = false;
                absInput.IsVisible = false;
            });

            // Raised outside the queued block, so subscribers may run before the editor is cleared
            // and hidden.
            OnFinishedNoteInput?.Invoke(sender, string.Empty, true);
        }

        private void OnCancelAttachmentClicked(object sender, EventArgs e)
        {
            DependencyService.Get<IKeyboardHelper>().HideKeyboard();

            Device.BeginInvokeOnMainThread(() =>
            {
                attachment.Unfocus();
                attachment.IsVisible = false;
            });

            // Cleared synchronously before the callback, unlike the queued visibility change.
            BaseModel.IsAddAttachmentScreen = false;
            OnFinishedAttachmentInput?.Invoke(sender, string.Empty, true);
        }

        private void OnAttachment1Clicked(object sender, EventArgs e)
        {
            // Each button passes its slot number as a string, with false rather than the cancel
            // handlers' true.
            OnFinishedAttachmentInput?.Invoke(sender, "1", false);
        }

        private void OnAttachment2Clicked(object sender, EventArgs e)
        {
            OnFinishedAttachmentInput?.Invoke(sender, "2", false);
        }

        private void OnAttachment3Clicked(object sender, EventArgs e)
        {
            OnFinishedAttachmentInput?.Invoke(sender, "3", false);
        }

        private void OnAttachment4Clicked(object sender, EventArgs e)
        {
            OnFinishedAttachmentInput?.Invoke(sender, "4", false);
        }

        private void OnAttachment5Clicked(object sender, EventArgs e)
        {
            OnFinishedAttachmentInput?.Invoke(sender, "5", false);
        }

        private void OnRecordStopClicked(object sender, EventArgs e)
        {
            OnFinishedRecordStopInput?.Invoke(sender, "Stop", false);
        }
    }
}
