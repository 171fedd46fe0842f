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
            // The phone's theme: light text on black, with the blue accent.
            var accent = Color.FromArgb(0xFF, 0x1B, 0xA1, 0xE2);
            Resources = new ResourceDictionary
            {
                { "PhoneAccentColor", accent },
                { "PhoneAccentBrush", new Media.SolidColorBrush(accent) },
                { "PhoneForegroundBrush", new Media.SolidColorBrush(Colors.White) },
            };
        }

        public static Application Current { get; private set; }

        public ResourceDictionary Resources { get; set; }

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            Host.XamlLoader.LoadComponent(component, resourceLocator);
        }
    }
}
