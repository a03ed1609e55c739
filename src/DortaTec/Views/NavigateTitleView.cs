/*
 * A label showing one white span prefixed with "< ", whose taps raise a static TitleClicked event
 * shared by all instances. The prefix is added when TitleText is set and stripped again when it is
 * read.
 */
using System;
using Xamarin.Forms;

namespace DortaTec.Views
{
    public class NavigateTitleView : Label
    {
        public static event EventHandler TitleClicked;

        Span titleSpan = new Span() { ForegroundColor = Xamarin.Forms.Color.White, FontSize = 14 };

        public NavigateTitleView()
        {
            this.TitleText = string.Empty;
            var formattedString = new FormattedString();
           
            var tap = new TapGestureRecognizer();
            tap.Tapped += OnTextClicked;
            titleSpan.GestureRecognizers.Add(tap);
            
            formattedString.Spans.Add(titleSpan);
            this.FormattedText = formattedString;
        }

        public string TitleText
        {
            get
            {
                // The text as it was set, without the "< " prefix the span shows.
                return this.titleSpan.Text != null && this.titleSpan.Text.StartsWith("< ") ? this.titleSpan.Text.Substring(2) : this.titleSpan.Text;
            }

            set
            {
                // Null or empty clears the span without a prefix, so reading TitleText back gives
                // an empty string rather than null.
                if (string.IsNullOrEmpty(value))
                {
                    this.titleSpan.Text = string.Empty;
                }
                else
                {
                    this.titleSpan.Text = "< " + value;
                }
            }
        }

        /// <summary>
        /// Handlers receive the sender passed by the span's tap recognizer, not this label
        /// instance.
        /// </summary>
        private static void OnTextClicked(object sender, EventArgs e)
        {
            TitleClicked?.Invoke(sender, e);
        }
    }
}
