/*
 * Generic collection for any element type T: each entry read from the configuration is built
 * through T's parameterless constructor and is used as its own key.
 */
using System.Configuration;
namespace Thorlabs.WPF.SharedLibrary.Localization
{
    public class ConfigurationElementCollection<T> : ConfigurationElementCollection where T: ConfigurationElement,new()
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new T();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return element;
        }
    }
}
