using System;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.UI;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media.Imaging;
using Windows.ApplicationModel.Core;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.Storage.Streams;
using Lumia.Imaging;

namespace Lumia.Imaging
{
    /// <summary>
    /// Extends image provider to get bitmap or animation frame information of a custom aspect ratio from it.
	/// </summary>
	public static class ImageProviderExtensions
	{
        /// <summary>
        /// Converts an image provider to an animation frame.
        /// </summary>
        /// <param name="imageProvider">The image provider whose image is to be converted to an animation frame.</param>
        /// <param name="duration">The duration of the frame in milliseconds.</param>
        /// <param name="position">The position of the frame within the animation. Defaults to Point (0, 0).</param>
        /// <param name="dithering">The dithering method. Defaults to <see cref="AnimationFrameDithering.None"/>.</param>
        /// <returns>The animation frame.</returns>
        public static AnimationFrame AsAnimationFrame(this IImageProvider imageProvider, int duration = 0, Point position = default(Point), AnimationFrameDithering dithering = AnimationFrameDithering.None)
        {
            // A provider that already is an AnimationFrame is reused, and its duration, position
            // and dithering are overwritten. Any other provider is wrapped in a new frame.
            var animationFrame = imageProvider as AnimationFrame ?? new AnimationFrame(imageProvider);

            animationFrame.Duration = duration;
            animationFrame.Position = position;
            animationFrame.Dithering = dithering;

            return animationFrame;
        }


        /// <summary>
        /// Helps in creating a custom composition pipeline.
        /// </summary>
        /// <typeparam name="TImageConsumer">Effect source type.</typeparam>
        /// <param name="provider">The image provider representing the source.</param>
        /// <param name="consumer">Receiver of the source image; the destination effect of the provider.</param>
        /// <returns>The effect which received the <paramref name="provider"/> as its source.</returns>
        public static TImageConsumer Then<TImageConsumer>(this IImageProvider provider, TImageConsumer consumer)
            where TImageConsumer : IImageConsumer
        {
            // Returns the consumer so calls chain left to right: a.Then(b).Then(c) makes a the
            // source of b and b the source of c, and yields c.
            consumer.Source = provider;
            return consumer;
        }

        /// <summary>
        /// Produces a WriteableBitmap from the current provider chain. 
        /// </summary>
        /// <param name="imageProvider"><see cref="IImageProvider" /> pipeline to process. </param>
        /// <param name="writeableBitmap">The <see cref="WriteableBitmap" /> the processing is drawn into. Works just like <see cref="Bitmap.Buffer"/>.</param>
        /// <param name="outputOption">The output option.</param>
        /// <returns>The type <see cref="WriteableBitmap" /> which is the same that was passed to the method if it was a large enough to hold the results.</returns>
        /// <seealso cref="Lumia.Imaging.Bitmap.Buffer"/>
        public static IAsyncOperation<WriteableBitmap> GetBitmapAsync(this IImageProvider imageProvider, WriteableBitmap writeableBitmap, OutputOption outputOption)
        {
            // The cancellation token reaches the render task, and the using block disposes the
            // renderer whether rendering completes, fails or is cancelled.
            return AsyncInfo.Run(async (cancellationToken) =>
            {
                using (var renderer = new WriteableBitmapRenderer(imageProvider, writeableBitmap, outputOption))
                {
                    return await renderer.RenderAsync().AsTask(cancellationToken);
                }
            });
        }
    }
}
