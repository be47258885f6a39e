/*
 * Offers a radio-button choice over an items source and mirrors its own enabled flag onto every
 * radio button inside it. The ItemsSource and IsEnabled dependency properties take values from
 * bindings, and their callbacks route them through the CLR setters. Click and key handlers on the
 * list items find the radio button inside the item that raised the event and check it, so the
 * whole item acts as the hit area.
 */
#pragma warning disable 1591

using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using OnboardMemoryManager.Helpers;

namespace OnboardMemoryManager.Components
{
    /// <summary> Interaction logic for ReportRate.xaml </summary>
    public partial class ReportRate : UserControl
    {
        /// <summary>
        /// A separate dependency property named IsEnabled, owned by ReportRate and defaulting to
        /// true, so bindings set this value instead of the inherited enabled state.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.Register( @"IsEnabled", typeof ( bool ), typeof ( ReportRate ),
                                         new PropertyMetadata( true, OnIsEnabledPropertyChanged ) );

        /// <summary>
        /// Routes binding changes through the setter so the radio buttons are updated too; the
        /// setter's SetValue then stores an equal value, which raises no second callback.
        /// </summary>
        private static void OnIsEnabledPropertyChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
        {
            // This is a static method, so we need to cast the DependencyObject to a ReportRate
            // so we can get a hold of the new value and assign it.
            ( sender as ReportRate ).IsEnabled = ( bool )e.NewValue;
        }

        public new bool IsEnabled
        {
            get => ( bool )GetValue( IsEnabledProperty );
            set {
                SetValue( IsEnabledProperty, value );

                // Only radio buttons already in the visual tree at this moment are reached.
                foreach ( var radioButton in ComponentTreeTraversers.FindVisualChildren<RadioButton>( this ) )
                {
                    radioButton.IsEnabled = value;

                    if ( radioButton.IsChecked == true )
                    {
                        // Unchecking and rechecking a selected button raises Unchecked and then
                        // Checked, so anything hooked to IsChecked runs again after the enabled
                        // state changes.
                        radioButton.IsChecked = false;
                        radioButton.IsChecked = true;
                    }
                }
            }
        }

        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register( @"ItemsSource", typeof ( IEnumerable ), typeof ( ReportRate ),
                                         new PropertyMetadata( OnItemsSourcePropertyChanged ) );

        private static void OnItemsSourcePropertyChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
        {
            // This is a static method, so we need to cast the DependencyObject to a ReportRate
            // so we can get a hold of the new ItemsSource and assign it.
            ( sender as ReportRate ).ItemsSource = ( IEnumerable )e.NewValue;
        }

        public IEnumerable ItemsSource
        {
            get { return ( IEnumerable )GetValue( ItemsSourceProperty ); }

            set { SetValue( ItemsSourceProperty, value ); }
        }


        ///////////////////////////////////////////////////////////////////////////
        //                         Implementation/Events                         //
        ///////////////////////////////////////////////////////////////////////////
        #region Impl/Events

        public ReportRate()
        {
            InitializeComponent();
        }

        public void OnListBoxItemClick( object sender, RoutedEventArgs e )
        {
            // Checks this control's own flag, since the inherited enabled state is not changed by
            // the setter above.
            if ( !IsEnabled )
                return;

            // Searches beneath the element that raised the click; if it holds no radio button,
            // nothing happens.
            var _radioButton = ComponentTreeTraversers.FindVisualChild<RadioButton>( e.Source as DependencyObject );

            if ( _radioButton == null )
                return;

            // The same off-then-on toggle makes clicking an already-selected item raise Checked
            // again.
            _radioButton.IsChecked = false;
            _radioButton.IsChecked = true;
        }

        public void OnListBoxItemKeyUp( object sender, KeyEventArgs e )
        {
            if ( !IsEnabled )
                return;

            if ( e.Key == Key.Space || e.Key == Key.Return )
            {
                var _radioButton = ComponentTreeTraversers.FindVisualChild<RadioButton>( e.Source as DependencyObject );

                if ( _radioButton == null )
                    return;

                // Space or Return only sets true, so an already-checked button raises no new
                // Checked event here.
                _radioButton.IsChecked = true;
            }
        }
        #endregion
    }
}
