#pragma warning disable 1591

using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Markup;
using System.Windows.Threading;
using static OnboardMemoryManager.Controllers.Lighting;
using OnboardMemoryManager.Helpers;
using OnboardMemoryManager.Models;
using OnboardMemoryManager.Properties;

namespace OnboardMemoryManager.Components
{
    using static ComponentTreeTraversers;

    /// <summary> Interaction logic for Profile.xaml </summary>
    ///////////////////////////////////////////////////////////////////////////
    public partial class Profile : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised for names such as ProfileModel, LightingOptions and LightingEffect. With no
        /// subscribers nothing happens.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        ///////////////////////////////////////////////////////////////////////////
        //            Profile model property and it's property handler           //
        ///////////////////////////////////////////////////////////////////////////
        #region ProfileModel
        public static DependencyProperty ProfileModelProperty = DependencyProperty.Register("ProfileModel", typeof( Models.Profile ), typeof( Profile ),
                                                                                            new PropertyMetadata( default ( Models.Profile ), onProfileModelPropertyChanged ) );

        /// <summary>
        /// Bindings and styles set the dependency property without calling the CLR setter. This
        /// callback passes the new value through the setter so the popup, spy and report-rate side
        /// effects still run.
        /// </summary>
        private static void onProfileModelPropertyChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            // This is a static method, so we need to cast the DependencyObject to a Profile 
            // so we can get a hold of the new profile model and assign it.
            (d as Profile).ProfileModel = e.NewValue as Models.Profile;
        }

        /// <summary>
        /// Last model the setter has processed. It lags behind the dependency property value while
        /// the change callback is running.
        /// </summary>
        private Models.Profile _profileModel { get; set; }
        public Models.Profile ProfileModel
        {
            get { return GetValue( ProfileModelProperty ) as Models.Profile; }
            set {
                // Compare with the backing field, not with GetValue. When entered from the change
                // callback, the dependency property already holds the new value, so comparing with
                // it would skip every side effect below. The nested SetValue with an equal value
                // raises no second callback.
                if ( value == _profileModel )
                    return;

                // If the new profile is for a different device then we need to close the mouse button spy
                var differentDevice = ( ( value != null ) && ( _profileModel != null ) && ( value.Device != _profileModel.Device ) ) || ( value == null ) || ( _profileModel == null );

                // If we've swithced profile models in the middle of setting one, force the popup closed.
                // Otherwise we end up with an invalid dialog box that won't go away on its own.
                SetValue( ProfileModelProperty, value );

                // Closing raises Closed, which starts the 100 ms window in which clicks on
                // LaunchColorPicker are ignored.
                if ( ColorPickerPopup.IsOpen )
                {
                    ColorPickerPopup.IsOpen = false;
                }

                // differentDevice is worked out before _profileModel is replaced. It is also true
                // when the old or new model is null, so the first assignment and clearing the
                // model both stop the spy.
                if ( differentDevice )
                {
                    stopMouseButtonSpy();
                }

                _profileModel = value;

                // Only HID profiles update the report-rate list and lighting options. For other
                // models both keep their previous values.
                if ( _profileModel is HIDProfile _hidProfile )
                {
                    ReportRateList.ItemsSource = _hidProfile.ReportRateItems;
                    LightingOptions            = _hidProfile.Device.LightingOptions;

                    if ( _hidProfile.Device is HIDMouse _hidMouse )
                    {
                        // Notifies IsSupported on the device's lighting controller, so its
                        // listeners re-check it for the newly selected profile.
                        _hidMouse.LightingController.OnPropertyChanged( "IsSupported" );
                    }

                    // Raised even when the device's collection is the same one and the setter
                    // returned early.
                    OnPropertyChanged( "LightingOptions" );
                    OnPropertyChanged( "LightingEffect" );
                }

                OnPropertyChanged( "ProfileModel" );
            }
        }
        #endregion

        public static DependencyProperty LightingOptionsProperty =
            DependencyProperty.Register( @"LightingOptions", typeof ( ObservableCollection<LightingOption> ), typeof ( Profile ),
                                         new PropertyMetadata( onLightingOptionsPropertyChanged ) );

        private static void onLightingOptionsPropertyChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            // This is a static method, so we need to cast the DependencyObject to a Profile 
            // so we can get a hold of the new lighting options and assign them.
            ( d as Profile ).LightingOptions = e.NewValue as ObservableCollection<LightingOption>;
            // The setter above returns early when SetValue came first, so the change is raised here.
            ( d as Profile ).OnPropertyChanged( "LightingEffect" );
        }

        ///////////////////////////////////////////////////////////////////////////
        //            LightingOptions in this profile's device property          //
        ///////////////////////////////////////////////////////////////////////////
        #region LightingOptions
        public ObservableCollection<LightingOption> LightingOptions 
        {
            get => GetValue( LightingOptionsProperty ) as ObservableCollection<LightingOption>;
            set
            {
                // Assigning the same collection does nothing and raises no LightingEffect change.
                if ( value == LightingOptions )
                    return;

                SetValue( LightingOptionsProperty, value );
                OnPropertyChanged( "LightingEffect" );
            }
        }
        /// <summary>
        /// The profile's lighting effect as one of LightingOptions; choosing one sets the
        /// profile's effect.
        /// </summary>
        public LightingOption LightingEffect
        {
            get => ( ProfileModel is HIDProfile _hidProfile ) ? LightingOptions?.FirstOrDefault( o => ( byte )o.EffectID == ( byte )_hidProfile.LightingEffectID ) : null;
            set
            {
                if ( value != null && ProfileModel is HIDProfile _hidProfile )
                    _hidProfile.LightingEffectID = value.EffectID;
            }
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////////
        //                          Object constructs                            //
        ///////////////////////////////////////////////////////////////////////////
        #region Object Constructors
        public Profile()
        {
            InitializeComponent();
            Loaded += OnProfileLoaded;

            // Add events
            AddHandler( MainWindow.OnInterfaceShouldLockEvent, new RoutedEventHandler( onInterfaceShouldLock ) );
            // These handlers also receive the lock and unlock events this control raises itself,
            // because a routed event always reaches handlers on its source element. That is how
            // the find-button spy locks its own controls.
            AddHandler( MainWindow.OnInterfaceShouldUnlockEvent, new RoutedEventHandler( onInterfaceShouldUnlock ) );
        }

        /// <summary>
        /// Only these four controls are disabled. The assignments, lighting and colour-picker
        /// controls stay usable during the spy.
        /// </summary>
        private void onInterfaceShouldLock( object sender, RoutedEventArgs e )
        {
            FindButtonPosition.IsEnabled = false;
            // ReportRateList is typed ReportRate, so this reaches its own IsEnabled, which
            // disables each rate's radio button rather than the whole control.
            ReportRateList.IsEnabled     = false;
            DPIControl.IsEnabled         = false;
            GShiftToggle.IsEnabled       = false;
        }

        private void onInterfaceShouldUnlock( object sender, RoutedEventArgs e )
        {
            FindButtonPosition.IsEnabled = true;
            ReportRateList.IsEnabled     = true;
            DPIControl.IsEnabled         = true;
            GShiftToggle.IsEnabled       = true;
        }

        private void OnProfileLoaded( object sender, RoutedEventArgs e )
        {
            // Thsi needs to go here because ProfileModel here gets set before App.Current is initialized.
            // This is the first opportunity to grab a hold of the current app.
            if ( ( Application.Current as App ) is not App _app )
                return;

            // When Assignments turns the spy off itself, the label and the interface lock are
            // reset here, before the 5 second timeout would do it.
            Assignments_Control.PropertyChanged += ( _sender, _e ) =>
                                                   {
                                                       if ( _e.PropertyName == "MouseButtonSpyActive" )
                                                       {
                                                           if ( ( _sender as Assignments ).MouseButtonSpyActive == false )
                                                           {
                                                               stopMouseButtonSpy();
                                                           }
                                                       }
                                                   };

            // This is how we determine whether the color picker was *JUST* opened
            // the assumption is that we've configured the behaviour to be
            //              - StaysOpen      == false && ( aka click outside to close the popup )
            //              - PlacementMode  == Center
            //              - Focusable      == false
            //              - toggle button  == our button to open the popup

            _popupClosedTimer = new DispatcherTimer( DispatcherPriority.Render, _app.Dispatcher );
            // Clicking LaunchColorPicker while the popup is open closes it on mouse down, because
            // StaysOpen is false, and raises Closed. The Click follows on mouse up within 100 ms
            // and is ignored, so the button closes the popup instead of reopening it. A press held
            // longer than 100 ms reopens it.
            _popupClosedTimer.Interval = new TimeSpan( 0, 0, 0, 0, 100 );

            // *IF* we hit the close button, set the timer, next time we hit the button, before the interval elapses
            // the timer just ticks itself away.
            ColorPickerPopup.Closed += ( psender, pe ) =>
                                       {
                                           _popupJustClosed = true;
                                           _popupClosedTimer.Start();
                                       };

            _popupClosedTimer.Tick += ( tsender, te ) =>
                                      {
                                          _popupJustClosed = false;
                                          // One-shot: stopped on the first tick and restarted by
                                          // the next Closed.
                                          _popupClosedTimer.Stop();
                                      };
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////////
        //                     Implementation/Event methods                      //
        ///////////////////////////////////////////////////////////////////////////
        #region Impl/Event
        private DispatcherTimer _popupClosedTimer;
        /// <summary>
        /// Only set by the handlers attached in OnProfileLoaded. Before the control has loaded it
        /// stays false.
        /// </summary>
        private bool            _popupJustClosed;


        private void onLaunchColorPickerClick( object sender, RoutedEventArgs e )
        {
            // Ignored during the 100 ms after a close and while the popup is already open.
            if ( _popupJustClosed || ColorPickerPopup.IsOpen )
                return;

            ColorPickerPopup.IsOpen = true;
        }

        /// <summary>
        /// Returns the first validation message, or an empty string when everything is valid. Only
        /// an exact empty string counts as valid.
        /// </summary>
        public string LocalStateValid()
        {
            /* We test for the validity individually in order to provide decent error messages to the user */

            var dpiStatus = DPIControl.Validate();
            if ( dpiStatus != "" )
            {
                return dpiStatus;
            }

            return "";
        }

        private void Find_Button_Position_Clicked( object sender, RoutedEventArgs e )
        {
            // No new spy is started while one is already active.
            if ( Assignments_Control.MouseButtonSpyActive )
                return;

            // The delays run on a thread pool thread, so this handler returns at once and the
            // label below changes immediately. Timeline from the click: controls lock at about 125
            // ms, and the spy stops at about 5125 ms unless Assignments ends it first.
            _ = Task.Factory.StartNew(
                                      async () =>
                                      {
                                          // Don't actually start listening to mouse inputs until after a short delay to give the
                                          // user time to _release_ the mouse cursor from whatever combination generated the
                                          // global shift override in the previous step.
                                          await mouseButtonSpyStartTimeout();
                                          await mouseButtonSpyTimeout();
                                      } );

            FindButtonPositionLabel.Text = Properties.Resources.Find_Button_Position_Active;
            var _sbrush = ( SolidColorBrush )Application.Current.Resources["Color.RedBrush"];
            FindButtonPositionLabel.Foreground = _sbrush;
        }

        /// <summary>
        /// Runs off the UI thread when started from Find_Button_Position_Clicked, so RaiseEvent has
        /// to go through the dispatcher.
        /// </summary>
        public async Task mouseButtonSpyStartTimeout()
        {
            await Task.Delay( 125 );

            Assignments_Control.MouseButtonSpyActive = true;
           
            Dispatcher.Invoke( () => RaiseEvent( new RoutedEventArgs( MainWindow.OnInterfaceShouldLockEvent ) ) );
        }

        public async Task mouseButtonSpyTimeout()
        {
            await Task.Delay( 5000 );
            // Stops the spy after 5 seconds whether or not a button was found.
            stopMouseButtonSpy();
        }

        /// <summary>
        /// Called from the UI thread (model changes, Assignments) and from the thread pool
        /// (timeout). Dispatcher.Invoke runs inline on the UI thread and blocks until done when
        /// called from elsewhere. It always resets the label and raises the unlock, even when no
        /// spy was active.
        /// </summary>
        private void stopMouseButtonSpy() {
            // This should *ALWAYS* run on dispatcher thread.
            Dispatcher.Invoke( () =>
                               {
                                   FindButtonPositionLabel.Text = Properties.Resources.Find_Button_Position;
                                   var _sbrush = ( SolidColorBrush )Application.Current.Resources["Color.GarlanixBlueBrush"];
                                   FindButtonPositionLabel.Foreground = _sbrush;
                               } );

            Assignments_Control.MouseButtonSpyActive = false;
            Dispatcher.Invoke( () => RaiseEvent( new RoutedEventArgs( MainWindow.OnInterfaceShouldUnlockEvent ) ) );
        }
        #endregion

        private void OnGShiftChanged( object sender, RoutedEventArgs e )
        {
            Assignments_Control.ShowGShift = GShiftToggle.IsChecked == true;
        }

        private void OnGshiftEnableClicked( object sender, RoutedEventArgs e )
        {
            GShiftToggle.IsChecked = true;
        }

        private void OnGshiftDisableClicked( object sender, RoutedEventArgs e )
        {
            GShiftToggle.IsChecked = false;
        }
    }
}
