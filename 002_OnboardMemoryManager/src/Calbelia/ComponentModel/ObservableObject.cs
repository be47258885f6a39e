namespace Calbelia.ComponentModel {
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Windows.Threading;
    using System.Reflection;

    /// <summary>
    /// These extensions only work on ObservableObject. Any other INotifyPropertyChanged
    /// implementation throws NotSupportedException rather than being silently ignored.
    /// </summary>
    public static  class NotifyPropertyChangedExtensions
    {
        public static void OnPropertyChanged(this INotifyPropertyChanged observableObject, PropertyChangedEventArgs e)
        {
            if (observableObject is ObservableObject)
            {
                (observableObject as ObservableObject).OnPropertyChanged(e);
            }
            else
                throw new NotSupportedException();
        }
        public static void OnPropertyChanged(this INotifyPropertyChanged observableObject, params string[] propertyNames)
        {
            if (observableObject is ObservableObject)
            {
                (observableObject as ObservableObject).OnPropertyChanged(propertyNames);
            }
            else
                throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Carries the value before and after the change. A handler must cast the event args to this
    /// type to read them.
    /// </summary>
    public class PropertyValueChangedEventArgs<T> : PropertyChangedEventArgs
    {
        public T OldValue { get; private set; }
        public T NewValue { get; private set; }
        public PropertyValueChangedEventArgs(string propertyName, T oldValue, T newValue) : base(propertyName)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }
    }
    
    public class ObservableObject : INotifyPropertyChanged
    {
        /// <summary>
        /// Static, so one dispatcher is shared by every instance. App sets it in its constructor
        /// before any devices controller exists.
        /// </summary>
        public static Dispatcher Dispatcher { get; set; }
         
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Because of the Conditional attribute, the compiler drops calls to this in non-DEBUG
        /// builds. ShouldThrowOnInvalidPropertyName is false by default, so an unknown name passes
        /// without any effect.
        /// </summary>
        [Conditional("DEBUG")]
        public void VerifyPropertyName(String propertyName)
        {
            // Verify that the property name matches a real, 
            // public, instance property on this object.
            if (GetType().GetRuntimeProperty(propertyName) == null)
            {
                String msg = "Invalid property name: " + propertyName;

                if (this.ShouldThrowOnInvalidPropertyName)
                    throw new Exception(msg);
            }
        }

        protected virtual bool ShouldThrowOnInvalidPropertyName
        {
            get { return false; }
        }
        protected virtual bool ShouldVerifyPropertyName
        {
            get { return true; }
        }
        /// <summary>
        /// With a Dispatcher registered, handlers run later on its thread, so the caller returns
        /// before any handler has seen the change. Without one, handlers run synchronously on the
        /// caller's thread.
        /// </summary>
        protected internal virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
             var verifyPropertyName = this.ShouldVerifyPropertyName;
            if (PropertyChanged != null)
            {
                var disp = ObservableObject.Dispatcher;
                // if a dispatcher is registered as overall application dispatcher
                if (disp != null)
                {
                    // copy it (just in case)
                    var propertyChangedCopy = PropertyChanged.Clone() as PropertyChangedEventHandler;
                    // execute the event in the gui thread ASYNCHRONOUSLY to not slow down the caller (violating the design by contract principle) and to avoid deadlocks in any context
                    // this does not break the dependency property change notification engine(s) of the UI framework because it would work in a similar way anyhow.
                    disp.InvokeAsync(() => propertyChangedCopy(this, e));
                }
                else
                    PropertyChanged(this, e);
            }
        }
        /// <summary>
        /// Raises nothing when there are no subscribers or the array is empty. Each name is raised
        /// as a separate event, in array order.
        /// </summary>
        protected internal virtual void OnPropertyChanged(params string[] propertyNames)
        {
            if (PropertyChanged != null)
            {
                foreach (var propertyName in propertyNames)
                    OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
            }
        }
                #endregion

    }
}
