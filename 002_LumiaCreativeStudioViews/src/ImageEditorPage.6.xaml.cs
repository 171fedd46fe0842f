using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Lumia.CreativeStudio.Components;
using Lumia.CreativeStudio.Model;
using Lumia.CreativeStudio.Resources;
using Lumia.CreativeStudio.Services;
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
                await this.HideChromeAsync(HidingMode.CheckButton);

            this._isProcessingChromeVisibility = false;
            // The flag flips only after the animation finishes. True means the next call shows the
            // chrome, so the chrome is hidden now.
            this._isChromeVisibilitySetWithTap = !this._isChromeVisibilitySetWithTap;
        }
        public async Task HandleColorpopTap(Point position)
        {
            this.IsBusyViewModel.StartIsBusy(IsBusyMode.NonCancellableOperation);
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

        private async void OnModuleChanged(ModuleId moduleId)
        {
            this._imageViewerTapTimer.Stop();
            switch (this.ViewModel.ActiveModule)
            {
                case ModuleId.FiltersPreviewSubModule:
                case ModuleId.FiltersStackListSubModule:
                case ModuleId.Effects:
                case ModuleId.Edit:
                case ModuleId.FaceDetect:
                case ModuleId.Frames:
                    {
                        await this.ToggleChromeVisibility();
                    }

                    break;

                case ModuleId.LiveUnfocus:
                    {
                        if (!this.ViewModel.IsFloodingActive)
                        {
                            await this.ToggleChromeVisibility();
                        }
                        else if (!this.IsBusyViewModel.IsBusy)
                        {
                            // Skipped while busy so two colour-pop operations never overlap.
                            await this.HandleColorpopTap(this.ImageViewer.MapToImageCoordinates(this._tapDrawingSurfacePosition, this.ViewModel.Ctx.Photo.ImageSize));
                        }
                    }

                    break;

                case ModuleId.RedEye:
                    {
                        await this.RedEyeControl.ProcessTapAsync(this._tapDisplayPosition, this.ImageViewer.MapToImageCoordinates(this._tapDrawingSurfacePosition, this.ViewModel.Ctx.Photo.ImageSize));
                    }

                    break;
                default:
                    // Any module not listed throws. In an async void method this escapes to the
                    // synchronization context.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private async void OnHoldRecognized(HoldRecognizedEventArgs e)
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
                    await this.HideChromeAsync(HidingMode.CheckButton);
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
