/*
 * Creates a toggle switch whose on and off labels are bound to the localized "ON" and "OFF"
 * strings. The constructor gets the localization service from ServiceLocator.Current, so the
 * service locator must be set up before any instance is created.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Thorlabs.WPF.SharedLibrary.Localization;
using ToggleSwitch;
using Microsoft.Practices.ServiceLocation;

namespace Thorlabs.WPF.SharedLibrary.Control
{
    /// <summary>
    /// A toggle switch 
    /// </summary>
    public class ThorlabsToggleSwitch : HorizontalToggleSwitch
    {
        public ThorlabsToggleSwitch()
        {
            SetBinding(UncheckedContentProperty, ServiceLocator.Current.GetInstance<ILocalizationService>().GetBindingExpress("OFF"));
            SetBinding(CheckedContentProperty, ServiceLocator.Current.GetInstance<ILocalizationService>().GetBindingExpress("ON"));
        }
    }

}
