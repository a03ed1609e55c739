// Stand-in for the user's finger on the phone: turns a command into the touch the platform would report.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Stubs;
using Xamarin.Forms;

namespace Device
{
    public class Finger
    {
        private readonly Display display;

        public Finger(Display display)
        {
            this.display = display;
        }

        public void Do(string line)
        {
            string[] words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            switch (words[0])
            {
                case "wait":
                    Program.Wait(double.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture));
                    return;
                case "show":
                    return;
                case "picture":
                    Phone.PictureFile = System.IO.Path.GetFullPath(line.Substring(8).Trim());
                    return;
                case "night":
                    Phone.NightMode = words[1] == "on";
                    MainThread.Invoke(() => Application.Current?.SendResume());
                    return;
                case "notifications":
                    lock (Phone.Notifications)
                    {
                        int n = 0;
                        foreach (var notification in Phone.Notifications)
                        {
                            Console.WriteLine($"({++n}) {notification.Title}: {notification.Text?.Replace("\n", " | ")}");
                        }
                    }
                    return;
                case "open":
                    Android.App.Notification opened;
                    lock (Phone.Notifications)
                    {
                        opened = Phone.Notifications[int.Parse(words[1]) - 1];
                        if (opened.AutoCancel)
                        {
                            Phone.Notifications.Remove(opened);
                        }
                    }
                    opened.ContentIntent?.Send();
                    return;
                case "push":
                    var data = line.Substring(4).Trim().Split(';').Select(p => p.Split('=', 2)).Where(p => p.Length == 2)
                        .ToDictionary(p => p[0].Trim(), p => p[1].Trim());
                    System.Threading.Tasks.Task.Run(() => Firebase.Messaging.FirebaseMessaging.Deliver(new Firebase.Messaging.RemoteMessage("server", data)));
                    return;
            }
            MainThread.Invoke(() => Touch(words));
        }

        private object Item(string number) => display.Items[int.Parse(number) - 1];

        private void Touch(string[] words)
        {
            var pages = Screen.VisiblePages();
            switch (words[0])
            {
                case "tap":
                    switch (Item(words[1]))
                    {
                        case Button button:
                            button.SendPressed();
                            button.SendReleased();
                            button.SendClicked();
                            break;
                        case ToolbarItem item:
                            ((IMenuItemController)item).Activate();
                            break;
                        case Span span:
                            // As on Android, the span's recognizers get the label that holds it.
                            Tap(span.GestureRecognizers, (View)span.Parent.Parent);
                            break;
                        case View view:
                            Tap(view.GestureRecognizers, view);
                            break;
                    }
                    break;
                case "type":
                    string text = words.Length > 2 ? words[2] : string.Empty;
                    switch (Item(words[1]))
                    {
                        case Entry entry:
                            // Typing sets the whole text at once and then raises Completed, so the
                            // page gets one TextChanged with the full text, while typing on
                            // Android gives one change per keystroke and Completed only when the
                            // keyboard's action key is pressed.
                            entry.Text = text;
                            entry.SendCompleted();
                            break;
                        case Editor editor:
                            editor.Text = text;
                            break;
                    }
                    break;
                case "pick":
                    ((Picker)Item(words[1])).SelectedIndex = int.Parse(words[2]);
                    break;
                case "toggle":
                    var toggle = (Switch)Item(words[1]);
                    toggle.IsToggled = !toggle.IsToggled;
                    break;
                case "select":
                    var cell = (Cell)Item(words[1]);
                    var list = (ListView)cell.Parent;
                    var rows = Screen.Rows(list).ToList();
                    if (list.IsGroupingEnabled)
                    {
                        int group = -1, inGroup = -1;
                        foreach (var row in rows)
                        {
                            if (row.BindingContext is System.Collections.IEnumerable && !(row.BindingContext is string) && list.GroupHeaderTemplate != null && IsHeader(list, row))
                            {
                                group++;
                                inGroup = -1;
                            }
                            else
                            {
                                inGroup++;
                            }
                            if (row == cell)
                            {
                                break;
                            }
                        }
                        list.NotifyRowTapped(group, inGroup, cell);
                    }
                    else
                    {
                        list.NotifyRowTapped(rows.IndexOf(cell), cell);
                    }
                    break;
                case "refresh":
                    var pulled = (ListView)Item(words[1]);
                    pulled.IsRefreshing = true;
                    pulled.SendRefreshing();
                    break;
                case "swipe":
                    var carousel = pages.OfType<CarouselPage>().Last();
                    int index = carousel.Children.IndexOf(carousel.CurrentPage) + (words[1] == "left" ? 1 : -1);
                    // The swipe wraps from the last page to the first and from the first to the
                    // last, which a CarouselPage on Android does not do; there a swipe past either
                    // end leaves the current page as it is.
                    carousel.CurrentPage = carousel.Children[(index + carousel.Children.Count) % carousel.Children.Count];
                    break;
                case "menu":
                    pages.OfType<FlyoutPage>().Last().IsPresented = true;
                    break;
                case "back":
                    if (Screen.Application.MainPage.Navigation.ModalStack.Count > 0)
                    {
                        Screen.Application.MainPage.Navigation.PopModalAsync();
                    }
                    else
                    {
                        Screen.Application.MainPage.SendBackButtonPressed();
                    }
                    break;
                default:
                    throw new ArgumentException("unknown command " + words[0]);
            }
        }

        private static void Tap(IList<IGestureRecognizer> recognizers, View sender)
        {
            foreach (var tap in recognizers.OfType<TapGestureRecognizer>().ToList())
            {
                // Every tap recognizer fires on this one tap, whatever its NumberOfTapsRequired;
                // on Android a recognizer that needs two taps does not fire on a single one.
                tap.SendTapped(sender);
            }
        }

        private static bool IsHeader(ListView list, Cell row)
        {
            var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            for (int g = 0; g < items.Count; g++)
            {
                if (items.GetGroup(g).HeaderContent == row)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
