/*
 * A selectable data item that carries a numeric ID and a title, where the stored title also serves
 * as a resource key.
 */
using OnboardMemoryManager.Components;
using OnboardMemoryManager.Helpers;
using System;
using System.Windows;

namespace OnboardMemoryManager.Models {
    public class Action : ComboSelectDataItem
    {
        private int _id;

        /// <summary>
        /// Raises a change notification only when the value actually changes.
        /// </summary>
        public int ID
        {
            get
            {
                return _id;
            }
            set
            {
                if (value != _id)
                {
                    _id = value;
                    this.OnPropertyChanged("ID");
                }
            }
        }
        
        public override string Title
        {
            set
            {
                base.Title = value;
            }
            // The stored title is looked up as a resource name; when the resources have no such
            // entry, GetString returns null and the stored text is shown as is.
            get
            {
                string title = OnboardMemoryManager.Properties.Resources.ResourceManager.GetString(base.Title);
                
                if(title != null)
                {
                    return title;
                }
                
                return base.Title;
            }
        }
        
        public Action()
        {

        }
    }
}
