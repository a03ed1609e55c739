// Stand-in for the phone's screen: writes the shown pages as text and numbers what a finger can use.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.Stubs;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Device
{
    /// <summary>
    /// Draw empties Items and numbers from 1 again on every call, in the order it writes the text:
    /// toolbar items first, then each shown ContentPage depth-first, with list rows, tappable spans
    /// and tappable views numbered where they stand. A number therefore points only into the screen
    /// drawn last. An element whose IsVisible is false is skipped together with everything under
    /// it.
    /// </summary>
    public class Display
    {
        /// <summary>The usable items of the last drawn screen, by number.</summary>
        public List<object> Items { get; } = new List<object>();

        public string Draw()
        {
            Items.Clear();
            var text = new StringBuilder();
            var pages = Screen.VisiblePages();
            foreach (Page page in pages)
            {
                if (!string.IsNullOrEmpty(page.Title) && !(page is NavigationPage))
                {
                    text.AppendLine("== " + page.Title + " ==");
                }
                if (page is CarouselPage carousel)
                {
                    text.AppendLine($"   (slide {carousel.Children.IndexOf(carousel.CurrentPage) + 1} of {carousel.Children.Count})");
                }
            }
            // The toolbar items that Forms gathers for the shown navigation bar.
            var navigation = pages.OfType<NavigationPage>().LastOrDefault();
            if (navigation != null)
            {
                var tracker = new ToolbarTracker { Target = navigation };
                foreach (ToolbarItem item in tracker.ToolbarItems)
                {
                    text.AppendLine($"[{Add(item)}] <{item.Text}>");
                }
            }
            foreach (Page page in pages)
            {
                if (page is ContentPage content && content.Content != null)
                {
                    Write(content.Content, text, 0);
                }
            }
            return text.ToString();
        }

        private int Add(object item)
        {
            Items.Add(item);
            return Items.Count;
        }

        /// <summary>How a control that takes input is shown; null for anything else.</summary>
        private static string Usable(Element element)
        {
            switch (element)
            {
                case Button button:
                    return $"({button.Text})";
                case Entry entry:
                    return "entry: " + (string.IsNullOrEmpty(entry.Text) ? "<" + entry.Placeholder + ">" : entry.IsPassword ? new string('*', entry.Text.Length) : entry.Text);
                case Editor editor:
                    return "editor: " + (string.IsNullOrEmpty(editor.Text) ? "<" + editor.Placeholder + ">" : editor.Text);
                case Switch toggle:
                    return "switch: " + (toggle.IsToggled ? "on" : "off");
                case Picker picker:
                    string chosen = picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "<" + picker.Title + ">";
                    return $"picker: {chosen} of {string.Join(", ", picker.Items)}";
                default:
                    return null;
            }
        }

        private static bool HasTap(IGestureRecognizers element) => element.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

        private void Write(Element element, StringBuilder text, int depth)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }
            string indent = new string(' ', depth);
            switch (element)
            {
                case Label label when !string.IsNullOrWhiteSpace(label.Text ?? label.FormattedText?.ToString()):
                    string tappable = HasTap(label) ? $"[{Add(label)}] " : string.Empty;
                    // A span with its own recognizer is numbered where it stands in the line.
                    string value = label.Text ?? string.Concat(label.FormattedText.Spans.Select(span => HasTap(span) ? $"[{Add(span)}] {span.Text}" : span.Text));
                    text.AppendLine(indent + tappable + value.Replace("\n", " | "));
                    break;
                case Button _:
                case Entry _:
                case Editor _:
                case Switch _:
                case Picker _:
                    text.AppendLine($"{indent}[{Add(element)}] {Usable(element)}");
                    break;
                case ActivityIndicator busy when busy.IsRunning:
                    text.AppendLine(indent + "(busy)");
                    break;
                case ListView list:
                    text.AppendLine($"{indent}[{Add(list)}] list{(list.IsRefreshing ? " (refreshing)" : "")}:");
                    foreach (Cell cell in Screen.Rows(list))
                    {
                        int number = Add(cell);
                        var row = new StringBuilder();
                        WriteCell(cell, row);
                        text.AppendLine($"{indent}  [{number}] {row.ToString().Trim()}");
                    }
                    return;
                case View view when HasTap(view) && !(view is Label):
                    string picture = (view as Image)?.Source is FileImageSource file ? " " + System.IO.Path.GetFileName(file.File) : string.Empty;
                    text.AppendLine($"{indent}[{Add(view)}] (tap{picture})");
                    break;
            }
            foreach (Element child in Screen.Children(element))
            {
                Write(child, text, depth + 1);
            }
        }

        /// <summary>A row's texts; what can be tapped inside the row gets its own number before its text.</summary>
        private void WriteCell(Element element, StringBuilder row)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }
            if (element is View view && HasTap(view))
            {
                row.Append($"[{Add(view)}]");
            }
            string usable = Usable(element);
            if (usable != null)
            {
                row.Append($"[{Add(element)}]{usable} · ");
                return;
            }
            if (element is Label label && !string.IsNullOrWhiteSpace(label.Text))
            {
                row.Append(label.Text.Replace("\n", " | ")).Append(" · ");
            }
            if (element is TextCell cell)
            {
                row.Append(cell.Text).Append(" · ").Append(cell.Detail);
            }
            foreach (Element child in Screen.Children(element))
            {
                WriteCell(child, row);
            }
        }
    }
}
