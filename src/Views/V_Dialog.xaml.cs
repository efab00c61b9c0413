/*
 * A reusable dialog body exposes a title, a message and a button choice as dependency properties
 * that XAML can bind. When AvailableButtons changes, a static callback shows or collapses the
 * Cancel button from the new value.
 */
using System.Windows;
using System.Windows.Controls;

namespace Jalvivex.AgeInstaller.Views
{
    /// <summary>
    /// V_Dialog.xaml 的互動邏輯
    /// </summary>
    public partial class V_Dialog : UserControl
    {
        /// <summary>
        /// Registered with an empty-string default, so a title that is never set reads as empty
        /// text rather than null.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            nameof(Title),
            typeof(string),
            typeof(V_Dialog),
                new PropertyMetadata(string.Empty));

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public static readonly DependencyProperty MessageProperty = DependencyProperty.Register(
            nameof(Message),
            typeof(string),
            typeof(V_Dialog),
                new PropertyMetadata(string.Empty));

        public string Message
        {
            get => (string)GetValue(MessageProperty);
            set => SetValue(MessageProperty, value);
        }

        /// <summary>
        /// The default is YesNo. WPF runs the change callback only when the effective value really
        /// changes, so a dialog left at the default never enters it and keeps Cancel as the markup
        /// lays it out.
        /// </summary>
        public static readonly DependencyProperty AvailableButtonsProperty = DependencyProperty.Register(
            nameof(AvailableButtons),
            typeof(MessageBoxButton),
            typeof(V_Dialog),
                new PropertyMetadata(MessageBoxButton.YesNo, AvailableButtonsPropertyChanged));
        public MessageBoxButton AvailableButtons
        {
            get => (MessageBoxButton)GetValue(AvailableButtonsProperty);
            set => SetValue(AvailableButtonsProperty, value);
        }

        /// <summary>
        /// OK collapses Cancel, and any other value shows both buttons again.
        /// </summary>
        private static void AvailableButtonsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MessageBoxButton availableButtons = (MessageBoxButton)e.NewValue;
            // The cast holds because this callback is registered only on V_Dialog's own property.
            V_Dialog control = (V_Dialog)d;

            if (availableButtons == MessageBoxButton.OK)
            {
                control.buttonCancel.Visibility = Visibility.Collapsed;
            }
            else
            {
                control.buttonCancel.Visibility = Visibility.Visible;
            }
        }

        public V_Dialog()
        {
            InitializeComponent();
        }
    }
}
