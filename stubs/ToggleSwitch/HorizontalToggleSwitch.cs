/*
 * Stand-in for the third-party HorizontalToggleSwitch control, which no package registry here
 * serves. It is a plain toggle button that shows CheckedContent while checked and UncheckedContent
 * otherwise; the sliding look of the original is not rebuilt.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace ToggleSwitch
{
    /// <summary>
    /// A toggle button with separate captions for its checked and unchecked states.
    /// </summary>
    public class HorizontalToggleSwitch : ToggleButton
    {
        #region Dependency Properties

        public static readonly DependencyProperty CheckedContentProperty = DependencyProperty.Register("CheckedContent", typeof(object), typeof(HorizontalToggleSwitch), new PropertyMetadata(null, OnContentChanged));

        public static readonly DependencyProperty UncheckedContentProperty = DependencyProperty.Register("UncheckedContent", typeof(object), typeof(HorizontalToggleSwitch), new PropertyMetadata(null, OnContentChanged));

        /// <summary>
        /// Gets or sets the caption shown while the switch is checked.
        /// </summary>
        public object CheckedContent
        {
            get { return GetValue(CheckedContentProperty); }
            set { SetValue(CheckedContentProperty, value); }
        }

        /// <summary>
        /// Gets or sets the caption shown while the switch is not checked.
        /// </summary>
        public object UncheckedContent
        {
            get { return GetValue(UncheckedContentProperty); }
            set { SetValue(UncheckedContentProperty, value); }
        }

        #endregion

        #region Methods

        private static void OnContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((HorizontalToggleSwitch)d).ShowStateContent();
        }

        protected override void OnChecked(RoutedEventArgs e)
        {
            base.OnChecked(e);
            ShowStateContent();
        }

        protected override void OnUnchecked(RoutedEventArgs e)
        {
            base.OnUnchecked(e);
            ShowStateContent();
        }

        private void ShowStateContent()
        {
            Content = IsChecked == true ? CheckedContent : UncheckedContent;
        }

        #endregion
    }
}
