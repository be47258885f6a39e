/*
 * Two check boxes that differ only in their default style key, so each takes the theme style keyed
 * by its own type instead of the CheckBox look.
 */
#pragma warning disable 1591

using System.Windows;
using System.Windows.Controls;

namespace OnboardMemoryManager.Components
{
    public class Switch : CheckBox
    {
        static Switch()
        {
            DefaultStyleKeyProperty.OverrideMetadata( typeof ( Switch ), new FrameworkPropertyMetadata( typeof ( Switch ) ) );
        }
    }

    public class Switch_Alt : CheckBox
    {
        static Switch_Alt()
        {
            DefaultStyleKeyProperty.OverrideMetadata( typeof ( Switch_Alt ), new FrameworkPropertyMetadata( typeof ( Switch_Alt ) ) );
        }
    }
}
