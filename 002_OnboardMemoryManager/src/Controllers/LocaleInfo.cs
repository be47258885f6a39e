/*
 * Holds one selectable UI culture's name and display title, notifying only when a value actually
 * changes.
 */
using Calbelia.ComponentModel;

namespace OnboardMemoryManager.Controllers
{
    public class LocaleInfo : ObservableObject
    {
        private string _name;
        private string _title;

        public string Name { get => _name; set { if (value != _name) { _name = value; OnPropertyChanged("Name"); } } }
        public string Title { get => _title; set { if (value != _title) { _title = value; OnPropertyChanged("Title"); } } }
    }
}
