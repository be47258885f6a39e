using Calbelia.ComponentModel;
using System.Windows.Media;

namespace OnboardMemoryManager.Components
{
    /// <summary>
    /// An item of a ComboSelect: the title it shows and the brush it is drawn with.
    /// </summary>
    public class ComboSelectDataItem : ObservableObject
    {
        private string _title;
        private Brush _foreground;

        public virtual string Title
        {
            get => _title;
            set
            {
                if (value != _title)
                {
                    _title = value;
                    OnPropertyChanged("Title");
                }
            }
        }

        public Brush Foreground
        {
            get => _foreground;
            set
            {
                if (value != _foreground)
                {
                    _foreground = value;
                    OnPropertyChanged("Foreground");
                }
            }
        }
    }
}
