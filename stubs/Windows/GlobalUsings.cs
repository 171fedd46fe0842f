// The UI framework's namespaces, for the UI stand-in's shared sources (../Xaml).
global using Windows.Foundation;
global using Windows.UI;
global using Windows.UI.Xaml;
global using Windows.UI.Xaml.Controls;
global using Windows.UI.Xaml.Media;
