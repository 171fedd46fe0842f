using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Automation.Peers;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Markup;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Shapes;

namespace Lumia.CameraApp.Controls
{
    // Arc control for drawing ARC shapes. Supports setting the resolution, rotation in degrees clock-wise
    // from pointing upwards and the arc sector angle from that.
    public sealed class ArcControl : Path, IComponentConnector
    {
        // The arcs thickness.
        private double arcThickness;

        // The radius of the drawn arc, used as a cache to detect resize operations.
        private double externalRadius;

        private Size size;

        public static readonly DependencyProperty StartAngleProperty = DependencyProperty.Register(
            "StartAngle",
            typeof(double),
            typeof(ArcControl),
            new PropertyMetadata(0.0, OnStartAngleValueChanged));

        public static readonly DependencyProperty EndAngleProperty = DependencyProperty.Register(
            "EndAngle",
            typeof(double),
            typeof(ArcControl),
            new PropertyMetadata(0.0, OnEndAngleValueChanged));

        public static readonly DependencyProperty SizeProperty = DependencyProperty.Register(
            "Size",
            typeof(Size),
            typeof(ArcControl),
            new PropertyMetadata(new Size(0, 0), OnSizeValueChanged));

        // Initializes a new instance of the <see cref="ArcControl" /> class.
        public ArcControl()
        {
            this.InitializeComponent();
        }

        public double ArcThickness
        {
            get
            {
                return this.arcThickness;
            }
            set
            {
                this.arcThickness = value;
                base.StrokeThickness = this.arcThickness;
            }
        }

        public double StartAngle
        {
            get
            {
                return (double)GetValue(StartAngleProperty);
            }
            set
            {
                SetValue(StartAngleProperty, value);
            }
        }

        public double EndAngle
        {
            get
            {
                return (double)GetValue(EndAngleProperty);
            }
            set
            {
                SetValue(EndAngleProperty, value);
            }
        }

        public Size Size
        {
            get
            {
                return (Size)GetValue(SizeProperty);
            }
            set
            {
                SetValue(SizeProperty, value);
            }
        }

        // Calculates start and end point for the arcs path figure and arc segment
        // based in angle values, line stroke and size
        private void UpdateGeometry()
        {
            // count new radius based on width and height (if width/height are different,
            // choose the one with smaller value)
            externalRadius = this.Size.Width > this.Size.Height ? this.Size.Height / 2 : this.Size.Width / 2;

            // count internal radius of the arc based on stroke
            var radius = externalRadius - (this.StrokeThickness / 2);
            radius = radius > 0 ? radius : 0;

            var middleStroke = this.StrokeThickness / 2;

            var newStartPointRadius = externalRadius - middleStroke;

            // from 0 to 2Pi
            var startAngle = (this.StartAngle * Math.PI) / 180;

            // sine => x
            var startPointXTemp = Math.Sin(startAngle);

            // cosine => y
            var startPointYTemp = Math.Cos(startAngle);

            // move start point to match size
            var startPointX = ((startPointXTemp + 1) * newStartPointRadius) + middleStroke;
            var startPointY = externalRadius - (startPointYTemp * newStartPointRadius);

            var endAngle = (this.EndAngle * Math.PI) / 180;
            var endPointXTemp = Math.Sin(endAngle);
            var endPointYTemp = Math.Cos(endAngle);

            var endPointX = ((endPointXTemp + 1) * newStartPointRadius) + middleStroke;
            var endPointY = externalRadius - (endPointYTemp * newStartPointRadius);

            this.RingPathFigure.StartPoint = new Point(startPointX, startPointY);
            this.RingArcSegment.Size = new Size(radius, radius);
            this.RingArcSegment.Point = new Point(endPointX, endPointY);
            this.RingArcSegment.IsLargeArc = this.EndAngle - this.StartAngle >= 180;
        }

        private static void OnStartAngleValueChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            var arc = sender as ArcControl;
            if (arc != null)
            {
                arc.UpdateGeometry();
            }
        }

        private static void OnEndAngleValueChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            var arc = sender as ArcControl;
            if (arc != null)
            {
                arc.UpdateGeometry();
            }
        }

        private static void OnSizeValueChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            var arc = sender as ArcControl;
            if (arc != null)
            {
                arc.UpdateGeometry();
            }
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new ArcControlPeer(this);
        }

        private class ArcControlPeer : FrameworkElementAutomationPeer
        {
            public ArcControlPeer(ArcControl control)
                : base(control)
            {
            }

            protected override string GetClassNameCore()
            {
                if (this.Owner != null)
                {
                    return this.Owner.GetType().Name;
                }

                return string.Empty;
            }
        }

        [GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        private PathFigure RingPathFigure;

        [GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        private ArcSegment RingArcSegment;

        [GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        private bool _contentLoaded;

        [GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        [DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }

            this._contentLoaded = true;

            Application.LoadComponent(this, new Uri("ms-appx:///Controls/ArcControl.xaml"), ComponentResourceLocation.Application);
            this.RingPathFigure = (PathFigure)this.FindName("RingPathFigure");
            this.RingArcSegment = (ArcSegment)this.FindName("RingArcSegment");
        }

        [GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        [DebuggerNonUserCode]
        public void Connect(int connectionId, object target)
        {
            this._contentLoaded = true;
        }
    }
}
