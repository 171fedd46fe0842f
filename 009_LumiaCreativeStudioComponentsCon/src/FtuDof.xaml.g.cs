using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Lumia.CreativeStudio.Components.Controls
{
    partial class FtuDof : UserControl
    {
        private BitmapImage DofFtuImg;

        private BitmapImage DofFtu16_9Img;

        private Image BgImage;

        private StackPanel Instructions;

        private TextBlock Title;

        private TextBlock HintText;

        private TextBlock StepOne;

        private TextBlock StepTwo;

        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }

            this._contentLoaded = true;

            Application.LoadComponent(this, new Uri("/Lumia.CreativeStudio.Components.Controls;component/FtuDof.xaml", UriKind.Relative));
            this.DofFtuImg = (BitmapImage)this.FindName("DofFtuImg");
            this.DofFtu16_9Img = (BitmapImage)this.FindName("DofFtu16_9Img");
            this.BgImage = (Image)this.FindName("BgImage");
            this.Instructions = (StackPanel)this.FindName("Instructions");
            this.Title = (TextBlock)this.FindName("Title");
            this.HintText = (TextBlock)this.FindName("HintText");
            this.StepOne = (TextBlock)this.FindName("StepOne");
            this.StepTwo = (TextBlock)this.FindName("StepTwo");
        }
    }
}
