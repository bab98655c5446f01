/*
 * Saves and loads a profile object as an XML file that the user picks in a file dialog. The
 * dialogs open in the folder kept as "currentDirectory" in the personalization file, and the
 * folder of the chosen file is stored back there. Profiles go through XmlSerializer, so a profile
 * class may shape its XML itself by implementing IXmlSerializable.
 */
using System;
using System.Configuration;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Win32;
using Thorlabs.WPF.SharedLibrary.Logger;

namespace Thorlabs.WPF.SharedLibrary.Common
{
    public static class RepositoryManager
    {
        #region Fields

        private const string CurrentDirectoryKey = "currentDirectory";
        private const string ProfileFilter = "Profile files (*.xml)|*.xml";

        #endregion

        #region Public Methods

        /// <summary>
        /// Asks for a file and writes the profile to it.
        /// </summary>
        /// <returns>true when the profile was written; false when the user cancelled or it failed.</returns>
        public static bool SaveProfile(object profile)
        {
            var dialog = new SaveFileDialog { Filter = ProfileFilter, InitialDirectory = CurrentDirectory };
            if (dialog.ShowDialog() != true)
            {
                return false;
            }
            try
            {
                WriteProfile(dialog.FileName, profile);
                CurrentDirectory = Path.GetDirectoryName(dialog.FileName);
                return true;
            }
            catch (Exception e)
            {
                LogHelper.Error("Save profile failed", e);
                return false;
            }
        }

        /// <summary>
        /// Asks for a file and reads a profile from it.
        /// </summary>
        /// <returns>The profile, or null when the user cancelled or the file could not be read.</returns>
        public static T LoadProfile<T>() where T : class
        {
            var dialog = new OpenFileDialog { Filter = ProfileFilter, InitialDirectory = CurrentDirectory };
            if (dialog.ShowDialog() != true)
            {
                return null;
            }
            try
            {
                T profile = ReadProfile<T>(dialog.FileName);
                CurrentDirectory = Path.GetDirectoryName(dialog.FileName);
                return profile;
            }
            catch (Exception e)
            {
                LogHelper.Error("Load profile failed", e);
                return null;
            }
        }

        /// <summary>
        /// Writes the profile to the file as XML, replacing what the file held.
        /// </summary>
        public static void WriteProfile(string path, object profile)
        {
            using (var stream = new FileStream(path, FileMode.Create))
            {
                new XmlSerializer(profile.GetType()).Serialize(stream, profile);
            }
        }

        /// <summary>
        /// Reads a profile from an XML file.
        /// </summary>
        public static T ReadProfile<T>(string path) where T : class
        {
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Gets or sets the folder that the profile dialogs open in.
        /// </summary>
        private static string CurrentDirectory
        {
            get
            {
                KeyValueConfigurationElement element = ThorlabsProduct.PersonalizationConfig.AppSettings.Settings[CurrentDirectoryKey];
                return element == null ? null : element.Value;
            }
            set
            {
                Configuration config = ThorlabsProduct.PersonalizationConfig;
                config.AppSettings.Settings.Remove(CurrentDirectoryKey);
                config.AppSettings.Settings.Add(CurrentDirectoryKey, value);
                config.Save(ConfigurationSaveMode.Modified);
            }
        }

        #endregion
    }
}
