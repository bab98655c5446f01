/*
 * The shipped App.config of the program, read as LocalizationService reads it: its localization
 * section through LocalizationConfig, and every language file the section names loaded through
 * SupportLanguage, which must hold every key that the code and the views look up.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using Thorlabs.WPF.SharedLibrary.Localization;
using Xunit;

namespace Thorlabs.WPF.Tests
{
    public class LocalizationFileTests
    {
        #region Fields

        /// <summary>
        /// The keys that the code looks up (GetString, GetBindingExpress, Lookup, StatusMessageArgs,
        /// the DeviceException texts shown as warnings, the temperature status, the option pages)
        /// and the labels of the views.
        /// </summary>
        private static readonly string[] Keys =
        {
            // Status line (StatusMessageArgs)
            "Connectfailed", "Initializing", "Initializationcompleted", "Nodeviceconnected",
            "Saveprofilesuccessfully", "Loadprofilesuccessfully", "FailedtoLoadSequence",
            "ExportSwitchingtimefailed",
            // Messages, window titles and texts set from code
            "NewConnection", "Update", "Option", "Support", "More", "PleaseContact", "ForSupport", "CopyToClipBoard",
            "SaveToDisk", "CanUpdate", "LatestVersionMsg", "VersionNotFound", "DeviceMismatch", "CheckSNCNWords",
            "DisconnectWarning", "InDarkMode", "OutOfDarkMode", "ON", "OFF", "ToWavelength", "FromWavelength",
            // Device errors shown when the connection is dropped
            "DeviceDropped", "Incorrect values", "Incorrect format sequence wavelength",
            "Incorrect format sequence interval", "Incorrect format sequence bandWithMode",
            "Incorrect format sequences", "Incorrect format Fast switching time",
            // Temperature status
            "None", "Ready", "Calibrating", "Stable",
            // Option pages
            "Settings", "Language", "About",
            // Labels: tool bar
            "Connect", "Disconnect", "SaveProfile", "LoadProfile", "Help", "CheckForUpdates",
            // Labels: front panel
            "Connecting", "Busy", "Wavelength", "Set", "BandwidthMode", "Black", "Wide", "Medium", "Narrow",
            "ControlMode", "Manual", "Trigger", "Analog", "TriggerMode", "Internal", "External", "Temperature",
            "Insert", "Add", "Delete", "DeleteAll", "Cut", "Copy", "Paste", "PasteInsert", "ApplyWavelengthToAll",
            "ApplyIntervalToAll", "ApplyBandwidthToAll", "Export", "Import", "Step", "WavelengthNm", "IntervalMs",
            "SwitchingTime", "ExportSwitchingTime",
            // Labels: dialogs, the Settings page and the About page
            "OK", "Cancel", "CurrentVersion", "LatestVersion", "CheckUpdate", "Download", "Version",
            "TriggerOutSignal", "TriggerStart", "TriggerDuring", "TriggerReady", "KeepTrigger", "ForceTrigger",
            "DarkMode", "LeaveDarkMode"
        };

        #endregion

        #region Tests

        /// <summary>
        /// The section offers the default language en-US, and each language's file holds every key.
        /// </summary>
        [Fact]
        public void ShippedConfig_LanguageFilesHoldEveryKey()
        {
            // The test project references the program, so its config and Languages folder are here.
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            var map = new ExeConfigurationFileMap { ExeConfigFilename = Path.Combine(folder, "Thorlabs.WPF.LCTF.exe.config") };
            var section = (LocalizationConfig)ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None).GetSection("localization");
            var languages = section.SupportLanguages.Cast<SupportLanguage>().ToList();

            Assert.Equal(new[] { "en-US", "zh-CN" }, languages.Select(l => l.LanguageName));
            foreach (SupportLanguage language in languages)
            {
                language.InitLocalizer(Path.Combine(folder, section.LocationDir, language.MetadataFileName));
            }

            // A missing key comes back as the very string passed in. English texts may equal their
            // key ("OK"), so a fresh copy of the key is passed and must not come back.
            var missing = from language in languages
                          from key in Keys
                          let copy = new string(key.ToCharArray())
                          where ReferenceEquals(language.Lookup(copy), copy)
                          select language.LanguageName + ": " + key;
            Assert.Empty(missing);
        }

        #endregion
    }
}
