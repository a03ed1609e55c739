// Stand-in only: what the Android platform does with the pages of a loaded app. It starts the app,
// keeps track of the pages on screen (sending Appearing/Disappearing as they come and go) and gives
// every element of a shown page the renderer registered for it. It draws nothing: the phone program
// (stubs/Device) reads the shown pages from here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Android.Stubs
{
    public static class Screen
    {
        private static readonly ConditionalWeakTable<Element, IVisualElementRenderer> renderers = new ConditionalWeakTable<Element, IVisualElementRenderer>();
        private static List<Page> shown = new List<Page>();

        public static Android.App.Activity Activity { get; private set; }

        public static Application Application { get; private set; }

        /// <summary>Starts the app and shows its main page.</summary>
        public static void Load(Android.App.Activity activity, Application application)
        {
            Activity = activity;
            Application = application;
            application.SendStart();
            MainThread.Idle -= Refresh;
            MainThread.Idle += Refresh;
            Refresh();
        }

        /// <summary>The pages on screen, from the main page down to the innermost shown one.</summary>
        public static List<Page> VisiblePages()
        {
            var pages = new List<Page>();
            Page page = Application?.MainPage;
            while (page != null)
            {
                pages.Add(page);
                if (page.Navigation.ModalStack.Count > 0 && page == Application.MainPage)
                {
                    page = page.Navigation.ModalStack.Last();
                    continue;
                }
                switch (page)
                {
                    case FlyoutPage flyout:
                        if (flyout.IsPresented)
                        {
                            pages.Add(flyout.Flyout);
                        }
                        page = flyout.Detail;
                        break;
                    case NavigationPage navigation:
                        page = navigation.CurrentPage;
                        break;
                    case MultiPage<ContentPage> multi:
                        page = multi.CurrentPage;
                        break;
                    case TabbedPage tabbed:
                        page = tabbed.CurrentPage;
                        break;
                    default:
                        page = null;
                        break;
                }
            }
            return pages;
        }

        /// <summary>The rows of a list as the platform makes them: group headers followed by their items.</summary>
        public static IEnumerable<Cell> Rows(ListView list)
        {
            var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            if (list.IsGroupingEnabled)
            {
                for (int g = 0; g < items.Count; g++)
                {
                    var group = items.GetGroup(g);
                    if (group.HeaderContent != null)
                    {
                        yield return group.HeaderContent;
                    }
                    foreach (Cell cell in group)
                    {
                        yield return cell;
                    }
                }
            }
            else
            {
                foreach (Cell cell in items)
                {
                    yield return cell;
                }
            }
        }

        /// <summary>The elements under an element, cells of lists included.</summary>
        public static IEnumerable<Element> Children(Element element)
        {
            if (element is ListView list)
            {
                foreach (Cell cell in Rows(list))
                {
                    yield return cell;
                }
                yield break;
            }
            foreach (Element child in ((IElementController)element).LogicalChildren)
            {
                if (!(child is Page))
                {
                    yield return child;
                }
            }
        }

        /// <summary>Brings the screen up to date with the app: appearing pages and renderers.</summary>
        public static void Refresh()
        {
            if (Application == null)
            {
                return;
            }
            var now = VisiblePages();
            foreach (Page gone in shown.Where(p => !now.Contains(p)).Reverse().ToList())
            {
                gone.SendDisappearing();
            }
            var before = shown;
            shown = now;
            foreach (Page page in now.Where(p => !before.Contains(p)))
            {
                page.SendAppearing();
            }
            foreach (Page page in now)
            {
                Render(page);
            }
        }

        private static void Render(Element element)
        {
            if (element is VisualElement visual && !renderers.TryGetValue(element, out _))
            {
                Type type = Registrar.Registered.GetHandlerTypeForObject(element);
                if (type != null && typeof(IVisualElementRenderer).IsAssignableFrom(type))
                {
                    var renderer = (IVisualElementRenderer)Activator.CreateInstance(type, Activity);
                    renderers.Add(element, renderer);
                    renderer.SetElement(visual);
                }
            }
            foreach (Element child in Children(element).ToList())
            {
                Render(child);
            }
        }

        /// <summary>The renderer the platform gave an element, if any.</summary>
        public static IVisualElementRenderer RendererOf(Element element) => renderers.TryGetValue(element, out var renderer) ? renderer : null;
    }
}
