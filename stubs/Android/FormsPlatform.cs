// Stand-in for the Xamarin.Forms Android platform (Xamarin.Forms.Platform.Android and .AppCompat,
// Forms.Init, ExportRendererAttribute): the platform services Forms needs, the activity that loads
// the app, and renderer base classes that hold plain stand-in views (they draw nothing).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Android.Stubs;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }

    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        public static Android.Content.Context Context { get; private set; }

        public static void SetFlags(params string[] flags)
        {
            Device.SetFlags(flags);
        }

        /// <summary>Brings the Forms platform alive, as the Android platform does.</summary>
        public static void Init(Android.Content.Context activity, Android.OS.Bundle bundle)
        {
            Context = activity;
            if (IsInitialized)
            {
                return;
            }
            Device.PlatformServices = new Platform.Android.AndroidPlatformServices();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, Platform.Android.SystemResourcesProvider>();
            DependencyService.Register<IDeserializer, Platform.Android.Deserializer>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            IsInitialized = true;
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    internal class AndroidPlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => !MainThread.IsMainThread;

        public OSAppTheme RequestedTheme => Phone.NightMode ? OSAppTheme.Dark : OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => MainThread.Post(action);

        /// <summary>
        /// Throws, so anything that needs a ticker, such as Forms animations, fails here; the
        /// Android platform returns a working ticker.
        /// </summary>
        public Ticker CreateTicker() => throw new NotSupportedException();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).ToArray();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Title: return 24;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>
        /// This and GetUserStoreForApplication throw here, whereas the Android platform downloads
        /// the stream and opens the app's isolated storage.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();

        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

        /// <summary>
        /// Does nothing; the Android platform starts an activity that views the URI.
        /// </summary>
        public void OpenUriAction(Uri uri)
        {
        }

        public void QuitApplication()
        {
        }

        /// <summary>
        /// Every element measures as the full width constraint by 40 high, with nothing measured,
        /// unlike the platform, which measures the native view.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(widthConstraint, 40));

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => MainThread.Post(() =>
            {
                if (!callback())
                {
                    timer.Dispose();
                }
            }), null, interval, interval);
        }
    }

    internal class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>Keeps Application.Properties in a file in the phone's data folder, with their types.</summary>
    internal class Deserializer : IDeserializer
    {
        private static string FilePath => Path.Combine(Phone.DataFolder, "PropertyStore.forms");

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            IDictionary<string, object> result = new Dictionary<string, object>();
            if (File.Exists(FilePath))
            {
                var entries = JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(FilePath));
                foreach (var entry in entries)
                {
                    Type type = Type.GetType(entry.Value[0]);
                    // Values round-trip as a type's full name plus JSON, not through
                    // DataContractSerializer as Forms does; Type.GetType with a plain full name
                    // finds types only in the calling assembly and the core library, so for other
                    // types the JSON text itself comes back as the value.
                    result[entry.Key] = type == null ? entry.Value[1] : JsonSerializer.Deserialize(entry.Value[1], type);
                }
            }
            return Task.FromResult(result);
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            // Null values are dropped, so such a key is missing after the next load.
            var entries = properties.Where(p => p.Value != null).ToDictionary(p => p.Key, p => new[] { p.Value.GetType().FullName, JsonSerializer.Serialize(p.Value, p.Value.GetType()) });
            Directory.CreateDirectory(Phone.DataFolder);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(entries));
            return Task.CompletedTask;
        }
    }

    public class FormsAppCompatActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        public static int TabLayoutResource { get; set; }

        public static int ToolbarResource { get; set; }

        protected override void OnCreate(global::Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        protected override void OnNewIntent(global::Android.Content.Intent intent)
        {
            base.OnNewIntent(intent);
        }

        protected void LoadApplication(Application application)
        {
            Screen.Load(this, application);
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    public interface IVisualElementRenderer
    {
        VisualElement Element { get; }

        void SetElement(VisualElement element);
    }

    public class VisualElementRenderer<TElement> : global::Android.Views.ViewGroup, IVisualElementRenderer where TElement : VisualElement
    {
        public VisualElementRenderer(global::Android.Content.Context context) : base(context)
        {
        }

        public TElement Element { get; private set; }

        VisualElement IVisualElementRenderer.Element => Element;

        public void SetElement(VisualElement element)
        {
            TElement old = Element;
            if (old != null)
            {
                old.PropertyChanged -= ElementPropertyChanged;
            }
            Element = (TElement)element;
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, Element));
            if (Element != null)
            {
                Element.PropertyChanged += ElementPropertyChanged;
            }
            PerformAttach();
        }

        private void ElementPropertyChanged(object sender, PropertyChangedEventArgs e) => OnElementPropertyChanged(sender, e);

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
    }

    public class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : global::Android.Views.View
    {
        public ViewRenderer(global::Android.Content.Context context) : base(context)
        {
        }

        public TNativeView Control { get; private set; }

        protected virtual TNativeView CreateNativeControl() => null;

        protected override void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
            base.OnElementChanged(e);
            if (Control == null && e.NewElement != null)
            {
                // The native control is made here for every subclass; in Xamarin.Forms the
                // renderer itself creates it and calls SetNativeControl.
                Control = CreateNativeControl();
            }
        }
    }

    public class FormsEditText : global::Android.Widget.EditText
    {
        public FormsEditText(global::Android.Content.Context context) : base(context)
        {
        }
    }

    public class FormsTextView : global::Android.Widget.TextView
    {
        public FormsTextView(global::Android.Content.Context context) : base(context)
        {
        }
    }

    public class LabelRenderer : ViewRenderer<Label, global::Android.Widget.TextView>
    {
        public LabelRenderer(global::Android.Content.Context context) : base(context)
        {
        }

        protected override global::Android.Widget.TextView CreateNativeControl() => new FormsTextView(Context);
    }

    public abstract class EditorRendererBase<TControl> : ViewRenderer<Editor, TControl> where TControl : global::Android.Views.View
    {
        protected EditorRendererBase(global::Android.Content.Context context) : base(context)
        {
        }
    }

    public class EditorRenderer : EditorRendererBase<FormsEditText>
    {
        public EditorRenderer(global::Android.Content.Context context) : base(context)
        {
        }

        protected override FormsEditText CreateNativeControl() => new FormsEditText(Context);
    }

    public abstract class EntryRendererBase<TControl> : ViewRenderer<Entry, TControl> where TControl : global::Android.Views.View
    {
        protected EntryRendererBase(global::Android.Content.Context context) : base(context)
        {
        }
    }

    public class EntryRenderer : EntryRendererBase<FormsEditText>
    {
        public EntryRenderer(global::Android.Content.Context context) : base(context)
        {
        }

        protected override FormsEditText CreateNativeControl() => new FormsEditText(Context);
    }

    public class PickerRenderer : ViewRenderer<Picker, global::Android.Widget.EditText>
    {
        public PickerRenderer(global::Android.Content.Context context) : base(context)
        {
        }

        protected override global::Android.Widget.EditText CreateNativeControl() => new global::Android.Widget.EditText(Context);
    }

    public class ListViewRenderer : ViewRenderer<ListView, global::Android.Widget.ListView>
    {
        public ListViewRenderer(global::Android.Content.Context context) : base(context)
        {
        }

        protected override global::Android.Widget.ListView CreateNativeControl() => new global::Android.Widget.ListView(Context);
    }

    public class SwipeViewRenderer : ViewRenderer<SwipeView, global::Android.Views.View>
    {
        public SwipeViewRenderer(global::Android.Content.Context context) : base(context)
        {
        }

        protected override global::Android.Views.View CreateNativeControl() => new global::Android.Views.View(Context);
    }

    public class PageRenderer : VisualElementRenderer<Page>
    {
        public PageRenderer(global::Android.Content.Context context) : base(context)
        {
        }
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color self)
        {
            if (self.IsDefault)
            {
                return global::Android.Graphics.Color.Transparent;
            }
            return new global::Android.Graphics.Color((int)(self.R * 255), (int)(self.G * 255), (int)(self.B * 255), (int)(self.A * 255));
        }
    }

    public static class AccessibilityExtensions
    {
        /// <summary>Sets the hint that accessibility services read; the element's name is added where it has one.</summary>
        public static string SetHint(this global::Android.Widget.TextView control, Element element, string defaultHint)
        {
            string name = element == null ? null : (string)element.GetValue(AutomationProperties.NameProperty);
            control.Hint = string.IsNullOrEmpty(name) ? defaultHint : name;
            return defaultHint;
        }
    }
}

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    public class NavigationPageRenderer : VisualElementRenderer<NavigationPage>
    {
        public NavigationPageRenderer(global::Android.Content.Context context) : base(context)
        {
        }
    }

    public class TabbedPageRenderer : VisualElementRenderer<TabbedPage>
    {
        public TabbedPageRenderer(global::Android.Content.Context context) : base(context)
        {
        }
    }
}
