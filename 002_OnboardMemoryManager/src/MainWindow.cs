/*
 * Hosts the app's page navigation in Navigation_Frame and keeps the window chrome in step with the
 * current page. Pages inside the window raise the bubbling lock and unlock events, which flip
 * _navigationEnabled. Frame_Navigating reads that flag to cancel navigation while locked, and
 * otherwise slides the incoming page in. After each navigation, Frame_Navigated shows a back
 * button when the journal has history, copies the page title and hides the settings link on the
 * settings page. The window's system commands are also bound here, and whether they can run
 * depends on ResizeMode.
 */
using MahApps.Metro.Controls;
using OnboardMemoryManager.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace OnboardMemoryManager
{
    public partial class MainWindow : MetroWindow
    {
        /// <summary>
        /// Bubbling routed event, so a page or control nested in the window can raise it and reach
        /// the window's own handler added in the constructor; the event below undoes its effect.
        /// </summary>
        public static readonly RoutedEvent OnInterfaceShouldLockEvent = EventManager.RegisterRoutedEvent("OnInterfaceShouldLock", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MainWindow));
        
        public event RoutedEventHandler OnInterfaceShouldLock
        {
            add { AddHandler(OnInterfaceShouldLockEvent, value); }
            remove { RemoveHandler(OnInterfaceShouldLockEvent, value); }
        }
        
        public static readonly RoutedEvent OnInterfaceShouldUnlockEvent = EventManager.RegisterRoutedEvent("OnInterfaceShouldUnlock", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MainWindow));
        
        public event RoutedEventHandler OnInterfaceShouldUnlock
        {
            add { AddHandler(OnInterfaceShouldUnlockEvent, value); }
            remove { RemoveHandler(OnInterfaceShouldUnlockEvent, value); }
        }

        /// <summary>
        /// True by default; while false, Frame_Navigating cancels every frame navigation, including
        /// back and forward.
        /// </summary>
        private bool _navigationEnabled = true;
        
        public MainWindow()
        {
            InitializeComponent();

            CommandBindings.Add(new CommandBinding(SystemCommands.CloseWindowCommand, OnCloseWindow));
            // Maximize and Restore share OnCanResizeWindow, so both are disabled unless ResizeMode
            // allows resizing.
            CommandBindings.Add(new CommandBinding(SystemCommands.MaximizeWindowCommand, OnMaximizeWindow, OnCanResizeWindow));
            CommandBindings.Add(new CommandBinding(SystemCommands.MinimizeWindowCommand, OnMinimizeWindow, OnCanMinimizeWindow));
            CommandBindings.Add(new CommandBinding(SystemCommands.RestoreWindowCommand, OnRestoreWindow, OnCanResizeWindow));

            // Registered with AddHandler on the window itself, so events raised by descendants
            // arrive here after bubbling up.
            AddHandler(OnInterfaceShouldLockEvent, new RoutedEventHandler(onInterfaceShouldLock));
            AddHandler(OnInterfaceShouldUnlockEvent, new RoutedEventHandler(onInterfaceShouldUnlock));

            // Loads the start page by a relative URI; this first navigation also passes through
            // Frame_Navigating.
            Navigation_Frame.Navigate(new Uri("mainpage.xaml", UriKind.Relative));
        }
        
        private void onInterfaceShouldLock(object sender, RoutedEventArgs e)
        {
            _navigationEnabled = false;
        }
        
        private void onInterfaceShouldUnlock(object sender, RoutedEventArgs e)
        {
            _navigationEnabled = true;
        }

        private void Frame_Navigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            if (!_navigationEnabled)
            {
                // A cancelled navigation leaves the current page and the journal unchanged until
                // the unlock event arrives.
                e.Cancel = true;
                return;
            }
            
            // Slides the page by animating its Margin to zero over 0.3 s, decelerating for the
            // last 70% of that time.
            ThicknessAnimation animation = new ThicknessAnimation();
            animation.Duration = TimeSpan.FromSeconds(0.3);
            animation.DecelerationRatio = 0.7;
            animation.To = new Thickness(0, 0, 0, 0);

            // New pages start with a 500-unit left margin and move left into place; back
            // navigation starts with a 500-unit right margin and moves right. Other modes such as
            // Forward or Refresh leave From unset, so the margin animates from its current value.
            if (e.NavigationMode == System.Windows.Navigation.NavigationMode.New)
            {
                animation.From = new Thickness(500, 0, 0, 0);
            }
            else if(e.NavigationMode == System.Windows.Navigation.NavigationMode.Back)
            {
                animation.From = new Thickness(0, 0, 500, 0); 
            }
            
            // e.Content is the incoming page, and the animation is begun on it before the frame
            // displays it.
            if (e.Content != null)
            {
                (e.Content as Page).BeginAnimation(Page.MarginProperty, animation);
            }
        }

        private void Frame_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            // The container is cleared first, so after each navigation it holds exactly one
            // element, either the back button or the logo.
            Logo_Container.Children.Clear();
            if (Navigation_Frame.CanGoBack)
            {
                Components.MaskedButton back = new Components.MaskedButton();
                back.Width = 34; back.Height = 40;
                back.Click += new RoutedEventHandler(Back_Click);
                back.ImageSource = new BitmapImage(new Uri("pack://application:,,,/OnboardMemoryManager;component/Resources/arrow.png"));
                Logo_Container.Children.Add(back);
            }
            else
            {
                System.Windows.Controls.Image logo = new System.Windows.Controls.Image();
                logo.Width = 34; logo.Height = 40;
                logo.Source = new BitmapImage(new Uri("pack://application:,,,/OnboardMemoryManager;component/Resources/logo.png"));
                Logo_Container.Children.Add(logo);
            }

            if (e.Content != null)
            {
                string title = (e.Content as Page).Title;
                // A page without a title leaves the previous heading in place.
                if (!string.IsNullOrEmpty(title))
                {
                    Inner_Title.Content = title;
                }
            }

            // The settings link is hidden only while SettingsPage is displayed, so it cannot open
            // settings again from inside settings.
            if (e.Content.GetType() == typeof(SettingsPage))
            {
                Settings_Link.Visibility = Visibility.Hidden;
            }
            else
            {
                Settings_Link.Visibility = Visibility.Visible;
            }
        }
        
        private void BrowseBackCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (Navigation_Frame.CanGoBack)
            {
                Navigation_Frame.GoBack();
            }
        }

        private void BrowseForwardCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (Navigation_Frame.CanGoForward)
            {
                Navigation_Frame.GoForward();
            }
        }

        private void Back_Click(object sender, RoutedEventArgs e)
        {
            if (Navigation_Frame.CanGoBack)
            {
                Navigation_Frame.GoBack();
            }
        }

        /// <summary>
        /// Opens settings only when no SettingsPage is shown or found in the back stack, so
        /// repeated clicks do not pile several settings pages into the journal.
        /// </summary>
        private void Settings_Click(object sender, RoutedEventArgs e)
        {
            if(Navigation_Frame.Content is SettingsPage) { return; }
            if(Navigation_Frame.BackStack != null)
            {
                foreach (var o in Navigation_Frame.BackStack)
                {
                    if (o is SettingsPage)
                    {
                        return;
                    }
                }
            }
            
            Navigation_Frame.Navigate(new SettingsPage());
        }
        
        /// <summary>
        /// Maximize and Restore are available only for CanResize and CanResizeWithGrip; with
        /// CanMinimize or NoResize they are disabled.
        /// </summary>
        private void OnCanResizeWindow(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ResizeMode == ResizeMode.CanResize || ResizeMode == ResizeMode.CanResizeWithGrip;
        }

        private void OnCanMinimizeWindow(object sender, CanExecuteRoutedEventArgs e)
        {
            // Minimze command is disabled if resize mode is set to NoResize
            e.CanExecute = ResizeMode != ResizeMode.NoResize;
        }

        private void OnCloseWindow(object target, ExecutedRoutedEventArgs e)
        {
            SystemCommands.CloseWindow(this);
        }

        private void OnMaximizeWindow(object target, ExecutedRoutedEventArgs e)
        {
            SystemCommands.MaximizeWindow(this);
        }

        private void OnMinimizeWindow(object target, ExecutedRoutedEventArgs e)
        {
            SystemCommands.MinimizeWindow(this);
        }

        private void OnRestoreWindow(object target, ExecutedRoutedEventArgs e)
        {
            SystemCommands.RestoreWindow(this);
        }

        private void Navigation_Frame_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {

        }
    }
}
