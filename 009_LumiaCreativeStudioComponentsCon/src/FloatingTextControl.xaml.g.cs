using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Lumia.CreativeStudio.ViewModel.IoC;

namespace Lumia.CreativeStudio.Components.Controls
{
    partial class FloatingTextControl : InjectableUserControl
    {
        private Storyboard ShowSelectedToolNameText;

        private Storyboard QuickHideSelectedToolNameText;

        private Storyboard ShowSliderValueText;

        private Storyboard HideSliderValueText;

        private Storyboard QuickHideSliderValueText;

        private Storyboard ShowTitleHintTextBox;

        private Storyboard HideTitleHintTextBox;

        private Grid LayoutRoot;

        private Grid TitleHintTextGrid;

        private TextBlock TitleHintTextTextBlock;

        private TextBlock SelectedToolNameTextBlock;

        private TextBlock SliderValueTextBlock;

        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }

            this._contentLoaded = true;

            Application.LoadComponent(this, new Uri("/Lumia.CreativeStudio.Components.Controls;component/FloatingTextControl.xaml", UriKind.Relative));
            this.ShowSelectedToolNameText = (Storyboard)this.FindName("ShowSelectedToolNameText");
            this.QuickHideSelectedToolNameText = (Storyboard)this.FindName("QuickHideSelectedToolNameText");
            this.ShowSliderValueText = (Storyboard)this.FindName("ShowSliderValueText");
            this.HideSliderValueText = (Storyboard)this.FindName("HideSliderValueText");
            this.QuickHideSliderValueText = (Storyboard)this.FindName("QuickHideSliderValueText");
            this.ShowTitleHintTextBox = (Storyboard)this.FindName("ShowTitleHintTextBox");
            this.HideTitleHintTextBox = (Storyboard)this.FindName("HideTitleHintTextBox");
            this.LayoutRoot = (Grid)this.FindName("LayoutRoot");
            this.TitleHintTextGrid = (Grid)this.FindName("TitleHintTextGrid");
            this.TitleHintTextTextBlock = (TextBlock)this.FindName("TitleHintTextTextBlock");
            this.SelectedToolNameTextBlock = (TextBlock)this.FindName("SelectedToolNameTextBlock");
            this.SliderValueTextBlock = (TextBlock)this.FindName("SliderValueTextBlock");
        }
    }
}
