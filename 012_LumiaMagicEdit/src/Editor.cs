using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Lumia.AppTk.Framework.DependencyInjection;
using Lumia.AppTk.Framework.MVVM;
using Lumia.AppTk.Framework.MVVM.Jupiter;
using Lumia.AppTk.Framework.Reflection;
using Lumia.MagicEdit.Models;
using Lumia.MagicEdit.Pages;
using Lumia.MagicEdit.ViewModels;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace Lumia.MagicEdit
{
    /// <summary>
    /// Provides access to the Editor functionality.
    /// </summary>
    public static class Editor
    {
        /// <summary>
        /// Registers the editor's service factories once, before any member of Editor is first
        /// used.
        /// </summary>
        static Editor()
        {
            DependencyInjector.RegisterFactory<INavigationManager, NavigationManager>();
            // The image provider is a shared singleton, so every resolve returns the same
            // instance.
            DependencyInjector.RegisterFactory<IImageProvider>(() =>
            {
                return ImageProvider.Instance;
            });
            DependencyInjector.RegisterFactory<IImageBlender, ImageBlender>();
            DependencyInjector.RegisterFactory<IImageScaler, ImageScaler>();
            DependencyInjector.RegisterFactory<IFileSaver, FileSaver>();
        }

        /// <summary>
        /// Start Editor in the current frame.
        /// </summary>
        public static void Start(string filepath, Frame currentFrame)
        {
            if (filepath == null) throw new ArgumentNullException("filepath");
            if (currentFrame == null) throw new ArgumentNullException("currentFrame");

            // Arguments travel as a URI string because page navigation parameters are passed as
            // serialized text.
            LandingViewModel.Arguments args = new LandingViewModel.Arguments();
            args.FilePath = filepath;
            currentFrame.Navigate(typeof(LandingPage), args.SerializeToUriString());
        }
    }
}
