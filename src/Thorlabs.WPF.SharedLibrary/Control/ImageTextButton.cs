/*
 * Extends Button with two dependency properties: an image source and a Pressed flag that starts as
 * false. The class itself never reads or sets them. They only carry values that styles, templates
 * or bindings can use.
 */
using System.Windows;
using System.Windows.Media;
using Button = System.Windows.Controls.Button;

namespace Thorlabs.WPF.SharedLibrary.Control
{
    public class ImageTextButton : Button
    {
        public readonly static DependencyProperty LargeImageSourceProperty = DependencyProperty.Register("LargeImageSource", typeof(ImageSource),
        typeof(ImageTextButton));

        public readonly static DependencyProperty PressedProperty = DependencyProperty.Register("Pressed", typeof(bool),
            typeof(ImageTextButton), new PropertyMetadata(false));

        public ImageSource LargeImageSource
        {
            get { return (ImageSource)GetValue(LargeImageSourceProperty); }
            set { SetValue(LargeImageSourceProperty, value); }
        }

        public bool Pressed
        {
            get { return (bool)GetValue(PressedProperty); }
            set { SetValue(PressedProperty, value); }
        }

    }
}
