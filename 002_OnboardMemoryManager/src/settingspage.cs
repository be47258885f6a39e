/*
 * Lets the user pick the display language and shows version and update information. The
 * constructor fills the locale combo from the shared locales controller and assigns the current
 * locale. Until Loaded sets initialized, that assignment neither calls SetLocale nor causes
 * navigation. After that, choosing a locale applies it through the controller and sends the main
 * window's frame back a page.
 */
namespace OnboardMemoryManager
{
    using System;
    using System.Collections.Specialized;
    using System.Diagnostics;
    using System.Web;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Navigation;
    using System.ComponentModel;

    using OnboardMemoryManager.Controllers;
    using OnboardMemoryManager.Helpers;
    using OnboardMemoryManager.Properties;
    using Components;

    /// <summary>
    /// Interaction logic for SettingsPage.xaml
    /// </summary>
    public partial class SettingsPage : Page, INotifyPropertyChanged
    {
        bool initialized = false;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// This is a public backing field, so writing it directly skips the setter: no locale
        /// change and no notification.
        /// </summary>
        public string SelectedLocaleValue;
        public string SelectedLocale
        {
            get { return this.SelectedLocaleValue; }
            set
            {
                // Assigning the same locale again does nothing, so SetLocale is not called and
                // PropertyChanged is not raised.
                if (this.SelectedLocaleValue != value)
                {
                    this.SelectedLocaleValue = value;

                    if (initialized)
                    {
                        try
                        {
                            var app = System.Windows.Application.Current as App;

                            app.LocalesControllerInstance.SetLocale(value);
                        }
                        catch (System.Globalization.CultureNotFoundException ex)
                        {
                            // An unknown culture is logged to the console and swallowed; the new
                            // value stays stored and PropertyChanged is still raised.
                            System.Console.WriteLine("Unexpected error setting culture. " + ex.ToString());
                        }
                    }

                    OnPropertyChanged("SelectedLocale");
                }
            }
        }

        public string CurrentVersion
        {
            get
            {
                var version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                return String.Format("{0}.{1}.{2}", version.Major, version.Minor, version.Build);
            }
        }
        public Uri UpdateURI
        {
            get
            {
                // The resource key is Brand followed by "_Update_URL", so each brand reads its own
                // update address.
                var strURI = OnboardMemoryManager.Properties.Resources.ResourceManager.GetString(RegionalHelpers.Brand+"_Update_URL");
                // Parsing an empty string gives a collection whose ToString URL-encodes its pairs,
                // so the result is like "version=1.4.7" after the question mark.
                NameValueCollection query = HttpUtility.ParseQueryString(string.Empty);

                query.Add("version", CurrentVersion);

                return new Uri(String.Format("{0}?{1}", strURI, query.ToString()));
            }
        }
        public string VersionString
        {
            get
            {
                // The Version resource serves as a format string, with CurrentVersion as argument
                // 0.
                return string.Format(Properties.Resources.Version, CurrentVersion);
            }
        }

        public SettingsPage()
        {
            InitializeComponent();

            var app = System.Windows.Application.Current as App;

            this.LocaleCombo.ItemsSource = app.LocalesControllerInstance.Locales;

            this.SelectedLocale = app.LocalesControllerInstance.GetLocale();

            this.Loaded += OnLoaded;
        }

        void OnLoaded(object sender, RoutedEventArgs e)
        {
            // wait until everything is loaded to initialize changed handling,
            // otherwise the combo box will emit an unwanted change event
            this.Loaded -= OnLoaded;
            initialized = true;
        }

        // In short, force a reload of the current xaml page upon selecting a different
        // locale.
        public void OnLocaleSelected(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (initialized)
            {
                MainWindow mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;

                // With no back history the locale still changes, but no page is reloaded.
                if (mainWindow.Navigation_Frame.CanGoBack)
                {
                    mainWindow.Navigation_Frame.GoBack();
                }
            }
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // The link's absolute URI is started as a process so that the shell opens it with its
            // default handler; Handled stops the frame from navigating to it itself.
            var ps = new ProcessStartInfo(e.Uri.AbsoluteUri);
            Process.Start(ps);
            e.Handled = true;
        }
    }
}
