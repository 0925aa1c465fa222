/*
 * Defines an on-screen key control. Key sets the label text, and OverrideKey, when set, replaces
 * Key as the value the key sends. ImageVisibility is copied onto the icon. The window reads
 * ActualKey once, when it wires up the click handlers.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PeltaRel
{
    public partial class KeyboardKeyButton
    {
        public static readonly DependencyProperty KeyProperty = DependencyProperty.Register("Key", typeof(string), typeof(KeyboardKeyButton), 
                new UIPropertyMetadata(null, OnKeyChanged));

        /// <summary>
        /// Has no change callback, so setting it changes what the key sends but not the label text.
        /// </summary>
        public static readonly DependencyProperty OverrideKeyProperty = DependencyProperty.Register(
            "OverrideKey", typeof( string ), typeof( KeyboardKeyButton ), new UIPropertyMetadata( null ) );

        public string Key
        {
            get => (string)GetValue( KeyProperty );
            set => SetValue( KeyProperty, value );
        }

        public string OverrideKey
        {
            get { return (string)GetValue( OverrideKeyProperty ); }
            set { SetValue( OverrideKeyProperty, value ); }
        }

        /// <summary>
        /// OverrideKey wins whenever it is non-null: Key "1" with OverrideKey "SYMBOLS" gives
        /// "SYMBOLS".
        /// </summary>
        public string ActualKey => OverrideKey ?? Key;

        public static readonly DependencyProperty ImageVisibilityProperty = DependencyProperty.Register(
            "ImageVisibility", typeof( Visibility ), typeof( KeyboardKeyButton ), new UIPropertyMetadata( Visibility.Collapsed, ImageVisibilityChanged ) );

        public Visibility ImageVisibility
        {
            get { return (Visibility)GetValue( ImageVisibilityProperty ); }
            set { SetValue( ImageVisibilityProperty, value ); }
        }
        /// <summary>
        /// Fires only when the value changes, so with the Collapsed default the icon keeps whatever
        /// visibility the markup gave it until ImageVisibility is set to another value.
        /// </summary>
        private static void ImageVisibilityChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            KeyboardKeyButton button = (KeyboardKeyButton)d;
            button.icon.Visibility = (Visibility)e.NewValue;
        }


        public KeyboardKeyButton()
        {
            InitializeComponent();
        }
        private static void OnKeyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            KeyboardKeyButton button = (KeyboardKeyButton)d;
            button.keyLabel.Content = e.NewValue;
        }
    }
}
