// Stand-in for the MahApps.Metro UI package, which no registry here serves: the one window type the
// program derives from, and the XAML namespace it is declared in. It adds nothing to Window.
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
    }
}
