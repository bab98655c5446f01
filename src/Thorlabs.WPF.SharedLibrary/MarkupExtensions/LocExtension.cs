/*
 * XAML markup extension that turns a key, or a binding whose value is the key, into a binding on
 * the localization service, so the target text follows language changes. A plain key uses
 * GetBindingExpress with an optional StringFormat, and ItemBinding uses GetMultiBindingExpress.
 * The service comes from ServiceLocator, and any failure falls back to the raw Item text.
 */
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using Thorlabs.WPF.SharedLibrary.Localization;
using Microsoft.Practices.ServiceLocation;
using System;
using Thorlabs.WPF.SharedLibrary.Logger;

namespace Thorlabs.WPF.SharedLibrary.MarkupExtensions
{
    public class LocExtension : MarkupExtension
    {
        /// <summary>
        ///     绑定本地化的单项item
        /// </summary>
        [ConstructorArgument("item")]
        public string Item { get; set; }

        /// <summary>
        ///     本地化字符串的格式
        /// </summary>
        [ConstructorArgument("StringFormat")]
        public string StringFormat { get; set; }

        /// <summary>
        ///     绑定Binding表达式item
        /// </summary>
        [ConstructorArgument("itemBinding")]
        public BindingBase ItemBinding { get; set; }

        public LocExtension(string item)
        {
            this.Item = item;
        }

        public LocExtension(string item, string strFormat)
        {
            this.Item = item;
            this.StringFormat = strFormat;
        }

        public LocExtension(BindingBase item)
        {
            this.ItemBinding = item;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var provideValueTarget = serviceProvider.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;
            // With no IProvideValueTarget available, the extension returns itself instead of a
            // value.
            if (provideValueTarget == null)
                return this;

            return BindLocalizer(serviceProvider);
        }

        private object BindLocalizer(IServiceProvider serviceProvider)
        {
            try
            {
                if (ItemBinding == null)
                {
                    ILocalizationService service = ServiceLocator.Current.GetInstance<ILocalizationService>();
                    // A null service returns the raw key as fixed text, with no later language
                    // updates.
                    if (service == null)
                        return Item;

                    Binding locBinding = service.GetBindingExpress(this.Item);
                    locBinding.StringFormat = StringFormat;

                    var provideValueTarget = serviceProvider.GetService(typeof (IProvideValueTarget)) as IProvideValueTarget;

                    // A Setter stores the Binding itself and applies it later, so it gets the
                    // Binding object. Other targets get the result of ProvideValue for their
                    // property.
                    if (provideValueTarget.TargetObject is Setter)
                        return locBinding;
                    return locBinding.ProvideValue(serviceProvider);
                }
                else
                {
                    ILocalizationService service = ServiceLocator.Current.GetInstance<ILocalizationService>();
                    if (service == null)
                        return Item;
                    // The key comes from ItemBinding, so the MultiBinding follows changes both to
                    // that value and to the current language.
                    var locBinding = service.GetMultiBindingExpress(ItemBinding);
                    locBinding.StringFormat = StringFormat;

                    var provideValueTarget = serviceProvider.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;
                    if (provideValueTarget.TargetObject is Setter)
                        return locBinding;
                    return locBinding.ProvideValue(serviceProvider);
                }             
            }
            catch (Exception ex)
            {
                // Errors are logged and the plain Item is returned. With the ItemBinding
                // constructor, Item is null.
                LogHelper.Error(ex);
            }
            return Item;
        }
    }
}
