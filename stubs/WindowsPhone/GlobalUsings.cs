// The UI framework's namespaces, for the UI stand-in's shared sources (../Xaml).
global using System.Windows;
global using System.Windows.Controls;
global using System.Windows.Media;
