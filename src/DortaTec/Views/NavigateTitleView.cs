using System;
using Xamarin.Forms;

namespace DortaTec.Views
{
    /// <summary>
    /// Label showing a back-style title whose text alone is tappable through its span.
    /// </summary>
    public class NavigateTitleView : Label
    {
        /// <summary>
        /// Static, so one tap on any instance reaches every subscriber.
        /// </summary>
        public static event EventHandler TitleClicked;

        Span span1 = new Span() { ForegroundColor = Xamarin.Forms.Color.White, FontSize = 14 };

        public NavigateTitleView()
        {
            this.TitleText = string.Empty;
            var formattedString = new FormattedString();
           
            var tap = new TapGestureRecognizer();
            tap.Tapped += OnTextClicked;
            // The recognizer sits on the span, not the label, so only the text area responds.
            span1.GestureRecognizers.Add(tap);
            
            formattedString.Spans.Add(span1);
            this.FormattedText = formattedString;
        }

        public string TitleText
        {
            get
            {
                // The text as it was set, without the "< " prefix the span shows.
                return this.span1.Text != null && this.span1.Text.StartsWith("< ") ? this.span1.Text.Substring(2) : this.span1.Text;
            }

            set
            {
                // A null or empty value gives an empty span with no "< " prefix.
                if (string.IsNullOrEmpty(value))
                {
                    this.span1.Text = string.Empty;
                }
                else
                {
                    this.span1.Text = "< " + value;
                }
            }
        }

        private static void OnTextClicked(object sender, EventArgs e)
        {
            TitleClicked?.Invoke(sender, e);
        }
    }
}
