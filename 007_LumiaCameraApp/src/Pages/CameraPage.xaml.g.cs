using System;
using Lumia.CameraApp.Controls;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace Lumia.CameraApp.Pages
{
    partial class CameraPage : Page
    {
        private Grid LayoutRoot;

        private Viewfinder Viewfinder;

        private StackPanel Indicators;

        private IndicatorButton FlashIndicator;

        private IndicatorButton WhiteBalanceIndicator;

        private IndicatorButton FocusDistanceIndicator;

        private IndicatorButton IsoIndicator;

        private IndicatorButton ExposureTimeIndicator;

        private IndicatorButton ExposureCompensationIndicator;

        private IndicatorButton RichCaptureIndicator;

        private FocusIndicator FocusIndicator;

        private ViewfinderButton RollButton;

        private EnsoUI Enso;

        private CurvedSlider Slider;

        private CaptureButton CaptureButton;

        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }

            this._contentLoaded = true;

            Application.LoadComponent(this, new Uri("ms-appx:///Pages/CameraPage.xaml"), ComponentResourceLocation.Application);
            this.LayoutRoot = (Grid)this.FindName("LayoutRoot");
            this.Viewfinder = (Viewfinder)this.FindName("Viewfinder");
            this.Indicators = (StackPanel)this.FindName("Indicators");
            this.FlashIndicator = (IndicatorButton)this.FindName("FlashIndicator");
            this.WhiteBalanceIndicator = (IndicatorButton)this.FindName("WhiteBalanceIndicator");
            this.FocusDistanceIndicator = (IndicatorButton)this.FindName("FocusDistanceIndicator");
            this.IsoIndicator = (IndicatorButton)this.FindName("IsoIndicator");
            this.ExposureTimeIndicator = (IndicatorButton)this.FindName("ExposureTimeIndicator");
            this.ExposureCompensationIndicator = (IndicatorButton)this.FindName("ExposureCompensationIndicator");
            this.RichCaptureIndicator = (IndicatorButton)this.FindName("RichCaptureIndicator");
            this.FocusIndicator = (FocusIndicator)this.FindName("FocusIndicator");
            this.RollButton = (ViewfinderButton)this.FindName("RollButton");
            this.Enso = (EnsoUI)this.FindName("Enso");
            this.Slider = (CurvedSlider)this.FindName("Slider");
            this.CaptureButton = (CaptureButton)this.FindName("CaptureButton");
        }
    }
}
