using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;

namespace Lumia.AppTk.UserControls
{
    /// <summary>
    /// A simple button which switches the image (via text color) and background, depending on the state
    /// of the button. The buttons normal state when a finger is released colors can be set using NormalForeground
    /// and NormalBackground properties. When the button is pressed (touched), PressedForeground and PressedBackground
    /// properties are used.
    /// </summary>
    public partial class ImageButton : Button
    {
        /// <summary>
        /// This is used when the button is in its normal state.
        /// </summary>
        public static readonly DependencyProperty NormalForegroundProperty =
            DependencyProperty.Register("NormalForeground", typeof(Brush), typeof(ImageButton),
            new PropertyMetadata(null, OnNormalForegroundChanged));

        /// <summary>
        /// This is used when the button is in its normal state.
        /// </summary>
        public static readonly DependencyProperty NormalBackgroundProperty =
            DependencyProperty.Register("NormalBackground", typeof(Brush), typeof(ImageButton),
            new PropertyMetadata(null, OnNormalBackgroundChanged));

        /// <summary>
        /// This is used when the button is in its pressed state.
        /// </summary>
        public static readonly DependencyProperty PressedForegroundProperty =
            DependencyProperty.Register("PressedForeground", typeof(Brush), typeof(ImageButton),
            new PropertyMetadata(null));

        /// <summary>
        /// This is used when the button is in its pressed state.
        /// </summary>
        public static readonly DependencyProperty PressedBackgroundProperty =
            DependencyProperty.Register("PressedBackground", typeof(Brush), typeof(ImageButton),
            new PropertyMetadata(null));

        /// <summary>
        /// This is used when the button is in its disabled state.
        /// </summary>
        public static readonly DependencyProperty DisabledForegroundProperty =
            DependencyProperty.Register("DisabledForeground", typeof(Brush), typeof(ImageButton),
            new PropertyMetadata(null));

        /// <summary>
        /// This is used when the button is in its disabled state.
        /// </summary>
        public static readonly DependencyProperty DisabledBackgroundProperty =
            DependencyProperty.Register("DisabledBackground", typeof(Brush), typeof(ImageButton),
            new PropertyMetadata(null));

        /// <summary>
        /// Constructor.
        /// </summary>
        public ImageButton()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the brush used for foreground in the normal state if set.
        /// If normal background is set and this is not, the default foreground brush from Control
        /// is used.
        /// </summary>
        public Brush NormalForeground
        {
            // When NormalForeground has no value, the getter falls back to the control's
            // Foreground, so it never returns null while Foreground is set.
            get { return (Brush)this.GetValue(NormalForegroundProperty) ?? (Brush)this.GetValue(ForegroundProperty); }
            set { this.SetValue(NormalForegroundProperty, value); }
        }

        /// <summary>
        /// Gets or sets the brush used for background in the normal state if set.
        /// If normal foreground is set and this is not, the default background brush from Control
        /// is used.
        /// </summary>
        public Brush NormalBackground
        {
            // Falls back to Background when no normal background is set, so callers always get a
            // brush if Background is set.
            get { return (Brush)this.GetValue(NormalBackgroundProperty) ?? (Brush)this.GetValue(BackgroundProperty); }
            set { this.SetValue(NormalBackgroundProperty, value); }
        }

        /// <summary>
        /// Gets or sets the brush used for foreground when the application is pressed if set.
        /// If pressed background is set and this is not, the default foreground brush from Control
        /// is used.
        /// The brush is used for the image (source property) foreground. This is determined by its
        /// Alpha channel value.
        /// </summary>
        public Brush PressedForeground
        {
            // Until set explicitly or copied from the normal brush, this falls back to Foreground,
            // so pressed looks the same as normal.
            get { return (Brush)this.GetValue(PressedForegroundProperty) ?? (Brush)this.GetValue(ForegroundProperty); }
            set { this.SetValue(PressedForegroundProperty, value); }
        }

        /// <summary>
        /// Gets or sets the brush used for background when the application is pressed if set.
        /// If pressed foreground is set and this is not, the default background brush from Control
        /// is used.
        /// </summary>
        public Brush PressedBackground
        {
            // Falls back to Background when unset, matching the normal look.
            get { return (Brush)this.GetValue(PressedBackgroundProperty) ?? (Brush)this.GetValue(BackgroundProperty); }
            set { this.SetValue(PressedBackgroundProperty, value); }
        }

        /// <summary>
        /// Gets or sets the brush used for foreground when the application is disabled if set.
        /// If disabled background is set and this is not, the default foreground brush from Control
        /// is used.
        /// </summary>
        public Brush DisabledForeground
        {
            // Falls back to Foreground when unset; the normal-foreground callback may also copy
            // the normal brush in here.
            get { return (Brush)this.GetValue(DisabledForegroundProperty) ?? (Brush)this.GetValue(ForegroundProperty); }
            set { this.SetValue(DisabledForegroundProperty, value); }
        }

        /// <summary>
        /// Gets or sets the brush used for background when the application is disabled if set.
        /// If disabled foreground is set and this is not, the default background brush from Control
        /// is used.
        /// </summary>
        public Brush DisabledBackground
        {
            // Falls back to Background when unset; the normal-background callback may also copy
            // the normal brush in here.
            get { return (Brush)this.GetValue(DisabledBackgroundProperty) ?? (Brush)this.GetValue(BackgroundProperty); }
            set { this.SetValue(DisabledBackgroundProperty, value); }
        }

        #region Private methods
        /// <summary>
        /// Callback for normal foreground property changed.
        /// </summary>
        /// <param name="d">Dependency object.</param>
        /// <param name="e">Event args.</param>
        private static void OnNormalForegroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ImageButton button = d as ImageButton;

            if (button != null)
            {
                // ReadLocalValue is used rather than the getter because the getter never reports
                // unset. Only a pressed brush with no local value follows the normal one.
                if (button.ReadLocalValue(PressedForegroundProperty) == DependencyProperty.UnsetValue)
                {
                    // This sets a local value, so later changes to NormalForeground no longer
                    // reach PressedForeground; only the first change copies over.
                    button.PressedForeground = button.NormalForeground;
                }

                // Same rule for the disabled state: a disabled brush the user has set explicitly
                // is never overwritten.
                if (button.ReadLocalValue(DisabledForegroundProperty) == DependencyProperty.UnsetValue)
                {
                    button.DisabledForeground = button.NormalForeground;
                }
            }
        }

        /// <summary>
        /// Callback for normal background changed property.
        /// </summary>
        /// <param name="d">Dependency object.</param>
        /// <param name="e">Event args.</param>
        private static void OnNormalBackgroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ImageButton button = d as ImageButton;

            if (button != null)
            {
                // Only a pressed background with no local value takes the normal background, so an
                // explicit PressedBackground is never overwritten.
                if (button.ReadLocalValue(PressedBackgroundProperty) == DependencyProperty.UnsetValue)
                {
                    // After this copy the pressed background holds a local value, so later
                    // normal-background changes no longer reach it.
                    button.PressedBackground = button.NormalBackground;
                }

                // The disabled background follows the normal one only while it has no local value.
                if (button.ReadLocalValue(DisabledBackgroundProperty) == DependencyProperty.UnsetValue)
                {
                    button.DisabledBackground = button.NormalBackground;
                }
            }
        }

        #endregion
    }
}
