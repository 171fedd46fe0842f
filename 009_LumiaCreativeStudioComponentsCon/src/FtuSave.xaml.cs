using System;
using Lumia.CreativeStudio.L10n.Resx;
using Lumia.CreativeStudio.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Lumia.CreativeStudio.Components.Controls
{
    public partial class FtuSave
    {
        public FtuSave()
        {
            InitializeComponent();
            LayoutRoot.FlowDirection = (FlowDirection)Enum.Parse(typeof(FlowDirection), AppResources.ResourceFlowDirection);
            // Mirrors the arrow horizontally for right-to-left languages.
            if (LayoutRoot.FlowDirection == FlowDirection.RightToLeft)
            {
                ArrowImage.RenderTransform = new CompositeTransform() { ScaleX = -1 };
            }
            FtuTextBlock.Text = AppResources.NLNokiaCreativeStudioFtuSavingText;
            OkButton.Content = AppResources.NLNokiaCreativeStudioOkButtonText;
        }

        public Action OnOkBtnClick { get; set; }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (OnOkBtnClick == null)
            {
                throw new Exception("OnOkBtnClick was not initialized");
            }

            // The callback runs once; it is then cleared, so a repeated click throws.
            OnOkBtnClick();
            OnOkBtnClick = null;
        }
    }
}
