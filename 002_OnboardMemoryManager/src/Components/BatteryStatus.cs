/*
 * Draws a battery icon as an Image whose Source is rebuilt as a frozen DrawingImage every time
 * render runs. Rendering is triggered by the BatteryLevel, ChargeState and Percent setters, by
 * Loaded, by size changes and by animation ticks. A fill bar's width and color follow Percent. An
 * EMPTY level or a CHARGING state adds a pulsing colored overlay clipped by a mask image, and a
 * DispatcherTimer advances the pulse only while an overlay is drawn.
 */
using OnboardMemoryManager.Controllers.Battery;
using OnboardMemoryManager.Properties;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace OnboardMemoryManager.Components
{
    public class BatteryStatus : Image
    {
        /// <summary>
        /// These registrations have no metadata or change callbacks, so re-rendering and tooltip
        /// updates come only from the property setters below.
        /// </summary>
        public static readonly DependencyProperty BatteryLevelProperty =
            DependencyProperty.Register(nameof(BatteryLevel), typeof(BATTERY_LEVEL), typeof(BatteryStatus));

        public static readonly DependencyProperty ChargeStateProperty =
            DependencyProperty.Register(nameof(ChargeState), typeof(CHARGE_STATE), typeof(BatteryStatus));

        public static readonly DependencyProperty PercentProperty =
            DependencyProperty.Register(nameof(Percent), typeof(int), typeof(BatteryStatus));

        /// <summary>
        /// Drives the pulse; render starts it when an indicator is drawn and stops it otherwise.
        /// </summary>
        DispatcherTimer _animationCycleTimer;
        BitmapImage _batteryOutline;
        BitmapImage _batteryEmptyMask;
        BitmapImage _batteryChargingMask;
        GradientStopCollection _batteryLevelGradient;

        public BatteryStatus()
        {
            Loaded += onLoaded;
            // onLoaded's render starts the timer again when the control comes back.
            Unloaded += (sender, e) => _animationCycleTimer.Stop();

            // The 66 ms interval gives about 15 ticks per second, each of which calls render.
            _animationCycleTimer = new DispatcherTimer(DispatcherPriority.Render, Application.Current.Dispatcher);
            _animationCycleTimer.Tick += animationCycleTick;
            _animationCycleTimer.Interval = new TimeSpan(0, 0, 0, 0, 66);

            // Pack URIs load the images from the assembly's Resources folder. The outline is drawn
            // at full bounds, and the two masks shape the indicator overlays.
            _batteryOutline = new BitmapImage(new Uri(@"pack://application:,,,/OnboardMemoryManager;component/Resources/battery.png"));
            _batteryEmptyMask = new BitmapImage(new Uri(@"pack://application:,,,/OnboardMemoryManager;component/Resources/battery-empty-mask.png"));
            _batteryChargingMask = new BitmapImage(new Uri(@"pack://application:,,,/OnboardMemoryManager;component/Resources/battery-charging-mask.png"));
            // Maps the fill fraction to a color: red up to 0.15, blending to yellow at 0.32, then
            // to green at 0.65, and solid green to 1.0. getRelativeColor interpolates between
            // these stops.
            _batteryLevelGradient = new GradientStopCollection
            {
                new GradientStop(Color.FromRgb(255,0,62),0.0f),
                new GradientStop(Color.FromRgb(255,0,62),0.15),
                new GradientStop(Color.FromRgb(255,247,0),0.32),
                new GradientStop(Color.FromRgb(0,218,0),0.65),
                new GradientStop(Color.FromRgb(0,218,0),1.0f)
            };
        }

        public BATTERY_LEVEL BatteryLevel
        {
            set 
            { 
                // The value is stored before render so that render reads the new level.
                SetValue(BatteryLevelProperty, value);
                render();
            }
            get { return (BATTERY_LEVEL)GetValue(BatteryLevelProperty); }
        }

        public CHARGE_STATE ChargeState 
        {
            set
            {
                SetValue(ChargeStateProperty, value);
                // The tooltip text depends on both the charge state and the percent, so both
                // setters refresh it.
                setToolTip();
                render();
            }
            get { return (CHARGE_STATE)GetValue(ChargeStateProperty); }
        }
        
        public int Percent
        {
            set 
            { 
                SetValue(PercentProperty, value);
                setToolTip();
                render();
            }
            get { return (int)GetValue(PercentProperty); }
        }

        private void onLoaded(object sender, RoutedEventArgs e)
        {
            // High-quality scaling keeps the bitmap outline and masks smooth when the control is
            // resized. The first render picks up values set before loading.
            RenderOptions.SetBitmapScalingMode(this, BitmapScalingMode.HighQuality);
            SizeChanged += onSizeChanged;
            render();
        }

        private void setToolTip()
        {
            // Passes Percent and then the charging or discharging text as the two format
            // arguments.
            var tooltipString = string.Format(OnboardMemoryManager.Properties.Resources.Battery_Status_Text, Percent, ChargeState == CHARGE_STATE.CHARGING ? OnboardMemoryManager.Properties.Resources.Battery_Charging : OnboardMemoryManager.Properties.Resources.Battery_Discharging);
            ToolTip = tooltipString;
        }


        /// <summary>
        /// The pulse value moves by 0.05 per tick between 0 and 1. One sweep takes 20 ticks, about
        /// 1.3 s at 66 ms.
        /// </summary>
        private const float osciallationMax = 1;
        private const float osciallationMin = 0;
        private const float osciallationStep = .05f;
        private float oscillationValue = 0;
        private float oscillationDirection = 1;

        private void onSizeChanged(object sender, SizeChangedEventArgs e)
        {
            render();
        }
        
        private void animationCycleTick(object sender, EventArgs e)
        {
            // The checks use >= and <=, so a float that lands just past a bound through rounding
            // still reverses direction.
            oscillationValue += osciallationStep * oscillationDirection;
            if (oscillationValue >= osciallationMax)
            {
                oscillationDirection = -1;
            }
            else if (oscillationValue <= osciallationMin)
            {
                oscillationDirection = 1;
            }
            render();
        }

        private Color getRelativeColor(double offset)
        {
            // An exact stop match returns that stop's color, e.g. 0.15 gives the red stop.
            // SingleOrDefault needs stop offsets to be distinct, which they are in this gradient.
            var relativeStop = _batteryLevelGradient.SingleOrDefault(f => f.Offset == offset);
            if(relativeStop != null)
            {
                return relativeStop.Color;
            }

            // The search starts from the outermost stops and then narrows to the nearest stop
            // below and the nearest stop above the offset. For 0.5, lower becomes the yellow stop
            // at 0.32 and upper the green stop at 0.65.
            var lower = _batteryLevelGradient.Where(w => w.Offset == _batteryLevelGradient.Min(m => m.Offset)).First();
            var upper = _batteryLevelGradient.Where(w => w.Offset == _batteryLevelGradient.Max(m => m.Offset)).First();

            foreach (var stop in _batteryLevelGradient)
            {
                if (stop.Offset < offset && stop.Offset > lower.Offset)
                {
                    lower = stop;
                }
                if (stop.Offset > offset && stop.Offset < upper.Offset)
                {
                    upper = stop;
                }
            }
            // Blends each Sc channel linearly. For 0.5 the weight toward upper is
            // (0.5-0.32)/(0.65-0.32) ≈ 0.55.
            return new Color
            {
                ScA = (float)((offset - lower.Offset) * (upper.Color.ScA - lower.Color.ScA) / (upper.Offset - lower.Offset) + lower.Color.ScA),
                ScR = (float)((offset - lower.Offset) * (upper.Color.ScR - lower.Color.ScR) / (upper.Offset - lower.Offset) + lower.Color.ScR),
                ScG = (float)((offset - lower.Offset) * (upper.Color.ScG - lower.Color.ScG) / (upper.Offset - lower.Offset) + lower.Color.ScG),
                ScB = (float)((offset - lower.Offset) * (upper.Color.ScB - lower.Color.ScB) / (upper.Offset - lower.Offset) + lower.Color.ScB)
            };
        }
        
        private void render()
        {
            var drawingGroup = new DrawingGroup();
            bool animated = false;
            // An INVALID level leaves the group empty, so the Source shows nothing, and any
            // running animation stops.
            if (BatteryLevel != BATTERY_LEVEL.INVALID)
            {
                // The control's Width and Height serve as the drawing's coordinate space, and the
                // outline image fills it.
                var imageBounds = new Rect(0, 0, Width, Height);

                //Draw battery outline
                var imageDrawing = new ImageDrawing();
                imageDrawing.Rect = imageBounds;
                imageDrawing.ImageSource = _batteryOutline;

                drawingGroup.Children.Add(imageDrawing);

                //Draw battery level color

                var geometryDrawing = new GeometryDrawing(
                    new SolidColorBrush(getRelativeColor(Percent / 100f)),
                    new Pen(),
                    new RectangleGeometry(new Rect(.090 * Width, .318 * Height, Percent * .772 * Width / 100, .364 * Height))
                );

                drawingGroup.Children.Add(geometryDrawing);

                //draw masked outline for indicators
                if(BatteryLevel == BATTERY_LEVEL.EMPTY)
                {
                    var emptyIndicatorDrawingGroup = new DrawingGroup();
                    // Sine of value·π/2 eases 0..1 into 0..1, and halving it and adding 0.5 gives
                    // 0.5..1. The red therefore pulses between (127,0,31) and (255,0,62).
                    var oscillation = (Math.Sin(oscillationValue * (Math.PI / 2)) / 2) + 0.5;
                    var outlineColor = Color.FromArgb(
                        255,
                        (byte)(255 * oscillation),
                        0,
                        (byte)(62 * oscillation)
                        );
                    var indicatorGeometryDrawing = new GeometryDrawing(
                        new SolidColorBrush(outlineColor), 
                        new Pen(),
                        new RectangleGeometry(imageBounds));
                    var indicatorOpacityBrush = new ImageBrush();
                    indicatorOpacityBrush.ImageSource = _batteryEmptyMask;
                    emptyIndicatorDrawingGroup.Children.Add(indicatorGeometryDrawing);
                    // The mask image's alpha limits the colored rectangle to the empty-indicator
                    // shape drawn over the outline.
                    emptyIndicatorDrawingGroup.OpacityMask = indicatorOpacityBrush;

                    drawingGroup.Children.Add(emptyIndicatorDrawingGroup);
                    animated = true;
                }
                if (ChargeState == CHARGE_STATE.CHARGING)
                {
                    var chargingIndicatorDrawingGroup = new DrawingGroup();
                    // Here the range is 0.25..1, so the yellow pulses from (63,61,0) up to
                    // (255,247,0), a deeper swing than the empty indicator.
                    var oscillation = (Math.Sin(oscillationValue * (Math.PI / 2)) * 3 / 4) + .25;
                    var outlineColor = Color.FromArgb(
                        255,
                        (byte)(255 * oscillation),
                        (byte)(247 * oscillation),
                        0
                        );
                    var indicatorGeometryDrawing = new GeometryDrawing(
                        new SolidColorBrush(outlineColor),
                        new Pen(),
                        new RectangleGeometry(imageBounds));
                    var indicatorOpacityBrush = new ImageBrush();
                    indicatorOpacityBrush.ImageSource = _batteryChargingMask;
                    chargingIndicatorDrawingGroup.Children.Add(indicatorGeometryDrawing);
                    chargingIndicatorDrawingGroup.OpacityMask = indicatorOpacityBrush;

                    drawingGroup.Children.Add(chargingIndicatorDrawingGroup);
                    animated = true;
                }
                // Both indicators share one timer and one pulse value. It runs only while at least
                // one of them is drawn, so idle states cause no ticks.
                if (animated && !_animationCycleTimer.IsEnabled)
                {
                    _animationCycleTimer.Start();
                }
                else if (_animationCycleTimer.IsEnabled && !animated)
                {
                    _animationCycleTimer.Stop();
                }
            }
            else if(_animationCycleTimer.IsEnabled)
            {
                _animationCycleTimer.Stop();
            }

            var drawingImage = new DrawingImage(drawingGroup);
            // Freezing makes the finished drawing immutable. Each render builds a new one rather
            // than changing the shown image.
            drawingImage.Freeze();
            Stretch = Stretch.UniformToFill;
            Source = drawingImage;
        }
    }
}
