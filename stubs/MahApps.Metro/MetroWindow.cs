// Stand-in for the MahApps.Metro UI package: the one window type the program derives from,
// MetroWindow, a plain Window that adds nothing to it, and the XAML namespace it is declared in.
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
    }
}
