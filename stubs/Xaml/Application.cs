// Stand-in for the UI framework's application object, shared by the Windows Runtime and the Silverlight stand-ins.
using System;

#if SILVERLIGHT
namespace System.Windows
#else
namespace Windows.UI.Xaml
#endif
{
    public partial class Application
    {
        public Application()
        {
            Current = this;
            Resources = new ResourceDictionary();
            foreach (var resource in ThemeResources)
            {
                Resources.Add(resource.Key, resource.Value);
            }
        }

        /// <summary>
        /// The phone's theme: light text on black, with the blue accent.
        /// </summary>
        internal static ResourceDictionary ThemeResources { get; } = new ResourceDictionary
        {
            { "PhoneAccentColor", Color.FromArgb(0xFF, 0x1B, 0xA1, 0xE2) },
            { "PhoneAccentBrush", new Media.SolidColorBrush(Color.FromArgb(0xFF, 0x1B, 0xA1, 0xE2)) },
            { "PhoneForegroundBrush", new Media.SolidColorBrush(Colors.White) },
        };

        public static Application Current { get; private set; }

        public ResourceDictionary Resources { get; set; }

        public static void LoadComponent(object component, Uri resourceLocator)
        {
#if SILVERLIGHT
            // Host names the application's host here.
            global::System.Windows.Host.XamlLoader.LoadComponent(component, resourceLocator);
#else
            Host.XamlLoader.LoadComponent(component, resourceLocator);
#endif
        }
    }
}
