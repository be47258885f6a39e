using System.Windows.Controls;

namespace OnboardMemoryManager.Components
{
    /// <summary>
    /// The program's drop-down list: devices, locales, lighting effects and button actions.
    /// </summary>
    public class ComboSelect : ComboBox
    {
    }
}
