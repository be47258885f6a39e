/*
 * Draws the button as a rectangle filled with its Foreground and masked by an ImageBrush, so the
 * image's opaque parts show in the foreground colour; setting ImageSource updates that brush
 * through the property's change callback.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;

namespace OnboardMemoryManager.Components
{
    /// <summary>
    /// A button drawn as its Foreground painted through ImageSource used as a mask, so one image
    /// serves in every colour.
    /// </summary>
    public class MaskedButton : Button
    {
        /// <summary>
        /// Each new value, whether set directly, by binding or by style, is copied into _mask.
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty =
            DependencyProperty.Register(nameof(ImageSource), typeof(ImageSource), typeof(MaskedButton),
                                        new PropertyMetadata(null, (d, e) => ((MaskedButton)d)._mask.ImageSource = (ImageSource)e.NewValue));

        private readonly ImageBrush _mask = new ImageBrush { Stretch = Stretch.Uniform };

        public MaskedButton()
        {
            var shape = new Rectangle { OpacityMask = _mask };
            // Binding rather than copying Foreground means a later Foreground change recolours the
            // image.
            shape.SetBinding(Shape.FillProperty, new Binding(nameof(Foreground)) { Source = this });
            Content = shape;
            Background = Brushes.Transparent;
            BorderThickness = new Thickness(0);
            // A Rectangle without a set size is drawn only when stretched, so these let it fill
            // the button.
            HorizontalContentAlignment = HorizontalAlignment.Stretch;
            VerticalContentAlignment = VerticalAlignment.Stretch;
        }

        public ImageSource ImageSource
        {
            get => (ImageSource)GetValue(ImageSourceProperty);
            set => SetValue(ImageSourceProperty, value);
        }
    }
}
