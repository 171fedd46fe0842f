using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Lumia.CreativeStudio.Components;
using Lumia.CreativeStudio.Components.Controls;
using Lumia.CreativeStudio.Model;
using Lumia.CreativeStudio.ViewModel;
using Lumia.CreativeStudio.ViewModel.IoC;

namespace Lumia.CreativeStudio.Views
{
    public partial class ImageEditorPage : InjectablePage
    {
            private async Task CheckChromeVisibilityAsync()
        {
            // Guards against re-entry: a second tap while a show or hide is still awaiting is
            // dropped rather than queued.
            if (this._isProcessingChromeVisibility)
                return;

            this._isProcessingChromeVisibility = true;
            this.ViewModel.ClearHintText();

            if (this._isChromeVisibilitySetWithTap)
                await this.ShowChromeAsync();
            else
                await this.HideChromeAsync(HidingMode.HideWithAnimation);

            this._isProcessingChromeVisibility = false;
            // The flag flips only after the animation finishes. True means the next call shows the
            // chrome, so the chrome is hidden now.
            this._isChromeVisibilitySetWithTap = !this._isChromeVisibilitySetWithTap;
        }
        public async Task HandleColorpopTap(Point position)
        {
            this.IsBusyViewModel.StartIsBusy(IsBusyMode.FullScreenUntilStopped);
            this._cancellationTokenSource = new CancellationTokenSource();
            try
            {
                await this.ColorPopToolsControl.ProcessTapAsync(position, this._cancellationTokenSource.Token);
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                this._cancellationTokenSource = null;
                // Runs in finally, so the busy indicator clears on success, cancellation or
                // failure.
                this.IsBusyViewModel.CancelIsBusy();
            }
        }

        private async void OnHoldRecognized(object sender, HoldRecognizedEventArgs e)
        {
            if (this.ViewModel.IsOriginal)
                return;

            try
            {
                // Subscribe before awaiting so a release that happens during the await still
                // reaches OnHoldReleased.
                this._holdRecognizer.HoldReleased += this.OnHoldReleased;
                await this.ViewModel.OnHoldShowOriginalImage(this.ImageViewer, e.CancellationToken);
                // Hide the chrome only if it is currently visible. OnHoldReleased restores it
                // under the same test.
                if (!this._isChromeVisibilitySetWithTap)
                    await this.HideChromeAsync(HidingMode.HideWithAnimation);
            }
            catch(OperationCanceledException)
            {
                // On cancellation the release handler is detached so a later release does not hide
                // an original that was never shown.
                this._holdRecognizer.HoldReleased -= this.OnHoldReleased;
            }
        }

        private async void OnHoldReleased(object sender, ViewModel.HoldReleasedEventArgs e)
        {
            // Detach first so each hold gets exactly one release.
            this._holdRecognizer.HoldReleased -= this.OnHoldReleased;

            await MainViewModel.OnHoldEndedHideOriginalImage(this.ImageViewer);
            if (!this._isChromeVisibilitySetWithTap)
                await this.ShowChromeAsync();
        }
    }
}
