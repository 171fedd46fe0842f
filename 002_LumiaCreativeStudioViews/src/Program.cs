using System;
using System.Windows;

namespace Lumia.CreativeStudio
{
    public static class Program
    {
        /// <summary>
        /// Starts the app on its main page, or on the launch URI that another app's edit request
        /// gives as the argument.
        /// </summary>
        private static void Main(string[] args)
        {
            Application.Start(() => new App(), new Uri(args.Length > 0 ? args[0] : "/Views/MainPage.xaml", UriKind.Relative));
        }
    }
}
