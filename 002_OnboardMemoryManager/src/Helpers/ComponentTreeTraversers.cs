using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace OnboardMemoryManager.Helpers
{
    /// <summary>
    /// Searches below an element in the visual tree. The element itself is not included.
    /// </summary>
    public static class ComponentTreeTraversers
    {
        /// <summary>
        /// Every descendant of type T, depth first in child order. Nothing for null or for an
        /// element that is not a visual (e.g. a Run).
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject parent) where T : DependencyObject
        {
            if (!(parent is Visual || parent is Visual3D))
            {
                yield break;
            }

            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T match)
                {
                    yield return match;
                }

                foreach (T descendant in FindVisualChildren<T>(child))
                {
                    yield return descendant;
                }
            }
        }

        /// <summary>
        /// The first descendant of type T in the order of FindVisualChildren, or null when none.
        /// </summary>
        public static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            return FindVisualChildren<T>(parent).FirstOrDefault();
        }
    }
}
