/*
 * Keeps a two-way bindable Color in step with three sliders and a preview fill. A Color set from
 * outside moves the sliders through showColor, and a slider move builds a new Color from all
 * three. The _showing flag stops showColor's own slider updates from being read back as user
 * edits.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace OnboardMemoryManager.Components
{
    /// <summary>
    /// Picks a colour with a slider for each of red, green and blue.
    /// </summary>
    public partial class ColorPicker : UserControl
    {
        public static readonly DependencyProperty ColorProperty =
            DependencyProperty.Register(nameof(Color), typeof(Color), typeof(ColorPicker),
                                        new FrameworkPropertyMetadata(Colors.Black, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                                                      (d, e) => ((ColorPicker)d).showColor((Color)e.NewValue)));

        private bool _showing;

        public ColorPicker()
        {
            InitializeComponent();
            showColor(Color);
        }

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        private void showColor(Color color)
        {
            _showing = true;
            Red.Value = color.R;
            Green.Value = color.G;
            Blue.Value = color.B;
            Preview.Fill = new SolidColorBrush(color);
            _showing = false;
        }

        private void OnSliderChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The null check skips slider events that arrive before Preview exists.
            if (!_showing && Preview != null)
            {
                // The casts truncate, so a slider at 127.9 gives a channel of 127.
                Color = Color.FromRgb((byte)Red.Value, (byte)Green.Value, (byte)Blue.Value);
            }
        }
    }
}
