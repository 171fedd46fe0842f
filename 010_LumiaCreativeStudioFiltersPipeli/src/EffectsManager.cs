using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Foundation;
using Lumia.CreativeStudio.FiltersPipeline.Effects;
using Lumia.CreativeStudio.FiltersPipeline.Extras;
using Lumia.Imaging;
using Lumia.Imaging.Adjustments;

namespace Lumia.CreativeStudio.FiltersPipeline
{
    /// <summary>
    /// Caches one effect instance per effect type, unless the caller asks for a new instance. Only
    /// the cached effects are disposed here.
    /// </summary>
    public class EffectsManager : IDisposable
    {
        private Dictionary<Type, CreativeStudioEffect> _effects;
        public EffectsManager()
        {
            _effects = new Dictionary<Type, CreativeStudioEffect>();
        }
        

        /// <summary>
        /// Given a double, generates a Curve for Creative Studio to use to modify brightness and contrast
        /// </summary>
        /// <param name="level">The value to use for generating brightness values</param>
        /// <returns>Curve generated</returns>
        public static Curve GenerateBrightnessCurve(double level)
        {
            Curve rv = new Curve(CurveInterpolation.MonotoneCubic);
            if (level != 0)
            {
                // The midpoint is moved along the anti-diagonal. For example, level 1 gives
                // endPoint 168, set at x 88, which brightens the image; level -1 gives 88 set at x
                // 168, which darkens it. Levels outside about ±3.2 push the x value out of the 0
                // to 255 range.
                int endPoint = (int)(128 + (level * 40));
                rv.SetPoint(0, 0); rv.SetPoint(128 - (endPoint - 128), endPoint); rv.SetPoint(255, 255);
            }
            else
            {
                rv.SetPoint(0, 0); rv.SetPoint(255, 255);
            }
            return rv;
        }

        /// <summary>
        /// Given a double for the level, generates a curve for Creative Studio to use to modify shadow levels
        /// </summary>
        /// <param name="level">The value to use for generating shadow values</param>
        /// <returns>Curve generated</returns>
        public static Curve GenerateShadowsCurve(double level)
        {
            int tempVal;
            Curve returnValue = new Curve();
            if (level > 0)
            {
                // Only the x = 40 point moves: level 1 lifts it to 90 and level -1 drops it to 0.
                // The fixed points at 190 and 210 keep the highlights unchanged.
                tempVal = (int)(40 + (level * 50));
                returnValue.SetPoint(0, 0);
                returnValue.SetPoint(40, tempVal);
                returnValue.SetPoint(190, 190);
                returnValue.SetPoint(210, 210);
                returnValue.SetPoint(255, 255);
            }
            else if (level < 0)
            {
                tempVal = (int)(40 + (level * 40));
                returnValue.SetPoint(0, 0);
                returnValue.SetPoint(40, tempVal);
                returnValue.SetPoint(190, 190);
                returnValue.SetPoint(210, 210);
                returnValue.SetPoint(255, 255);
            }
            else
            {
                returnValue.SetPoint(0, 0); returnValue.SetPoint(255, 255);
            }
            returnValue.CurveInterpolation = CurveInterpolation.MonotoneCubic;
            return returnValue;
        }

        /// <summary>
        /// Applies a specified effect, creating or reusing the Creative Studio Effect instance according to the creation policy
        /// </summary>
        internal Task<IImageProvider> ApplyEffectAsync<TEffect>(CreationPolicy creationPolicy, IImageProvider source, Size sourceSize, Size renderSize) where TEffect : CreativeStudioEffect, new()
        {
            // With NewInstance, the effect is neither cached nor disposed by this manager, so the
            // caller owns it.
            var effect = GetEffect<TEffect>(creationPolicy);
            return effect.GetEffectAsync(source, sourceSize, renderSize);
        }

        private void AddEffect<TEffect>(TEffect effect) where TEffect : CreativeStudioEffect
        {
            _effects.Add(typeof(TEffect), effect);
        }

        private CreativeStudioEffect GetEffect<TEffect>(CreationPolicy creationPolicy) where TEffect : CreativeStudioEffect, new()
        {
            if (creationPolicy == CreationPolicy.NewInstance)
            {
                return CreateEffect<TEffect>();
            }

            // The first request for a type creates and caches the instance, and later requests
            // reuse it, including any state it holds.
            if (!_effects.ContainsKey(typeof(TEffect)))
            {
                AddEffect(CreateEffect<TEffect>());
            }

            return _effects[typeof(TEffect)];
        }

        private static TEffect CreateEffect<TEffect>() where TEffect : CreativeStudioEffect, new()
        {
            var effect = new TEffect();

            return effect;
        }

        public void Dispose()
        {
            foreach (var effect in _effects)
            {
               effect.Value.Dispose();
            }
            // Once disposed, _effects is null, so any later call throws.
            _effects = null;
        }
    }
}
