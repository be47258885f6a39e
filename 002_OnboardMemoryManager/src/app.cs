/*
 * Starts the application: it routes change notifications to the UI dispatcher, shows unhandled
 * dispatcher exceptions in a message box, creates the devices controller at construction and
 * disposes it on exit.
 */
namespace OnboardMemoryManager {
    using System;
    using System.Windows;

    using System.Windows.Threading;

    using OnboardMemoryManager.Controllers;

    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App: Application 
    {
        public readonly DevicesController DevicesControllerInstance = null;

        public readonly LocalesController LocalesControllerInstance = new LocalesController();

        public App()
        {
            // Registered before the controllers are built, so ObservableObject raises
            // PropertyChanged asynchronously on this UI thread whichever thread changes a
            // property.
            Calbelia.ComponentModel.ObservableObject.Dispatcher = this.Dispatcher;

            this.Dispatcher.UnhandledException += this.OnDispatcherUnhandledException;

            DevicesControllerInstance = new DevicesController(this.Dispatcher);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            DevicesControllerInstance.Dispose();
            base.OnExit(e);
        }

        private void OnDispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // Handled is not set, so WPF carries on with its default unhandled-exception
            // processing once the box is closed.
            MessageBox.Show(String.Format("An unhandled exception occurred: {0}", e.Exception.Message), "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
