/*
 * Holds one bindable menu entry: an icon file path, a glyph, a caption, a command, and an optional
 * page type to navigate to. Each setter stores its value through the base class's SetProperty.
 * IconSource, IsNavigation and IsLoginSwitch hold no state of their own and are worked out from
 * the stored fields on every read.
 */
using System;
using EvdaVex.TorleLixBase;
using Xamarin.Forms;

namespace DortaTec.ViewModels
{
    public class MenuItem : BaseViewModel
    {
        private string icon;
        private string glyph;
        private string text;
        private DelegateCommand command;
        private Type navigationDestination;

        public string Icon
        {
            get => icon;
            set => SetProperty(ref icon, value);
        }

        /// <summary>
        /// Builds a new ImageSource from the file path in Icon on each read.
        /// </summary>
        public ImageSource IconSource
        {
            get
            {
                return ImageSource.FromFile(Icon);
            }
        }

        public string Glyph
        {
            get => glyph;
            set => SetProperty(ref glyph, value);
        }

        public string Text
        {
            get => text;
            set => SetProperty(ref text, value);
        }

        public System.Windows.Input.ICommand Command
        {
            get => command;
            // The cast accepts null, but any ICommand that is not a DelegateCommand throws
            // InvalidCastException.
            set => SetProperty(ref command, (DelegateCommand)value);
        }

        public System.Type NavigationDestination
        {
            get => navigationDestination;
            set => SetProperty(ref navigationDestination, value);
        }

        public bool IsNavigation { get => navigationDestination != null; }
        /// <summary>
        /// True only when the destination is exactly the LoginPage type. A null destination makes
        /// this and IsNavigation false.
        /// </summary>
        public bool IsLoginSwitch { get => navigationDestination == typeof(Views.LoginPage); }
    }
}
