using System.Windows;
using System.Windows.Controls;

namespace OnboardMemoryManager.Components
{
    /// <summary>
    /// One line of text telling the user something, such as that no device is connected.
    /// </summary>
    public class Notification : TextBlock
    {
        public Notification()
        {
            HorizontalAlignment = HorizontalAlignment.Center;
            VerticalAlignment = VerticalAlignment.Center;
        }
    }
}
