using System;
using Lumia.CreativeStudio.L10n.Resx;
using System.Windows.Controls;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using System.Windows.Resources;
using System.Windows;

namespace Lumia.CreativeStudio.Components.Controls
{
    public partial class FtuDof
    {
        public Action OnOkBtnClick { get; set; }

        public FtuDof(bool isAspectRatio16to9)
        {
            InitializeComponent();
            Instructions.FlowDirection = (FlowDirection)Enum.Parse(typeof(FlowDirection), AppResources.ResourceFlowDirection);
            // Any tap anywhere on the overlay counts as confirming it; there is no separate OK
            // button.
            Tap += OnTap;
            // Picks the background artwork to match the screen shape.
            if (isAspectRatio16to9)
            {
                BgImage.Source = DofFtu16_9Img;
            }
            else
            {
                BgImage.Source = DofFtuImg;
            }
            StepOne.Text = AppResources.NLNokiaCreativeStudioFtuDoFStepOneText;
            StepTwo.Text = AppResources.NLNokiaCreativeStudioFtuDoFStepTwoText;
            Title.Text = AppResources.NLNokiaCreativeStudioFtuDoFTitleText.ToUpper();
            HintText.Text = AppResources.NLNokiaCreativeStudioFtuDoFText;
        }

        private void OnTap(object sender, System.Windows.Input.GestureEventArgs gestureEventArgs)
        {
            // The caller must set OnOkBtnClick before the overlay can be tapped; a tap without it
            // throws.
            if (OnOkBtnClick == null)
            {
                throw new Exception("OnOkBtnClick was not initialized");
            }

            OnOkBtnClick();
            // Cleared after the call so a second tap throws instead of running the callback twice.
            OnOkBtnClick = null;
        }
    }
}
