using System;
using System.Configuration;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Runtime.CompilerServices;

namespace Thorlabs.WPF.SharedLibrary
{
    public static class ThorlabsProduct
    {
        private const String PersonalizationFileName = "Personalization.config";

        public static System.Configuration.Configuration AppConfig
        {
            get { return ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None); }
        }

        /// <summary>
        /// Gets the name of the product.
        /// </summary>
        /// <value>The name of the product.</value>
        public static String ProductName
        {
            get { return ConfigurationManager.AppSettings["ProductName"]; }
        }

        /// <summary>
        /// Gets the name of the product short.
        /// </summary>
        /// <value>The name of the product short.</value>
        public static String ProductShortDisplayName
        {
            get { return ConfigurationManager.AppSettings["ProductShortDisplayName"]; }
        }

        /// <summary>
        /// Gets the name of the product long.
        /// </summary>
        /// <value>The name of the product long.</value>
        public static String ProductLongDisplayName
        {
            get { return ConfigurationManager.AppSettings["ProductLongDisplayName"]; }
        }

        /// <summary>
        /// Gets the help doc URI.
        /// </summary>
        /// <value>The help URI.</value>
        public static String HelpDocUri
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["HelpDocUri"]); }
        }

        /// <summary>
        /// Gets the spl loading image URI.
        /// </summary>
        /// <value>The spl loading image URI.</value>
        public static String SplashScreenUri
        {
            get { return ConfigurationManager.AppSettings["SplashScreenUri"]; }
        }

        /// <summary>
        /// Product Uri
        /// </summary>
        /// <value>The product Uri.</value>
        public static String ProductUri
        {
            get { return ConfigurationManager.AppSettings["ProductUri"]; }
        }

        /// <summary>
        /// Gets the product ico URI.
        /// </summary>
        /// <value>The product ico URI.</value>
        public static String ProductIcoUri
        {
            get { return ConfigurationManager.AppSettings["ProductIcoUri"]; }
        }

        /// <summary>
        /// Gets the development mode.
        /// </summary>
        /// <value>The development mode.</value>
        public static String DevelopmentMode
        {
            get { return ConfigurationManager.AppSettings["DevelopmentMode"]; }
        }
        /// <summary>
        /// Gets the company web site URL.
        /// </summary>
        public static String ThorlabsWebSiteUrl
        {
            get { return "www.vendor.example"; }
        }

        private static String _hardwareVersion = String.Empty;
        public static String HardwareVersion
        {
            get { return _hardwareVersion; }
            set { _hardwareVersion = value; }
        }

        private static String _serialNo = String.Empty;
        public static String SerialNo
        {
            get { return _serialNo; }
            set { _serialNo = value; }
        }

        /// <summary>
        /// Gets the help email URL.
        /// </summary>
        public static String TechSupportMailUrl
        {
            get
            {
                return "mailto:techsupport@vendor.example?subject=Software Help&body=Dear:%0A%0DThis is a help mail.  \r\n ";
            }
        }

        private static string _workDirectory = String.Empty;
        /// <summary>
        /// Gets or sets the work directory.
        /// </summary>
        /// <value>The work directory.</value>
        public static String WorkDirectory
        {
            get { return _workDirectory; }
            set { _workDirectory = value; }
        }
        private static string _installDirectory = String.Empty;
        /// <summary>
        /// Gets or sets the install directory.
        /// </summary>
        /// <value>The install directory.</value>
        public static String InstallDirectory
        {
            get { return _installDirectory; }
            set { _installDirectory = value; }
        }

        /// <summary>
        /// Gets the common application data dir.
        /// </summary>
        /// <returns></returns>
        public static String GetCommonApplicationDataDir()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + AppFilePath;
        }

        private static string AppFilePath
        {
            get { return "\\Thorlabs\\" + ProductName + "\\"; }
        }

        /// <summary>
        /// Gets the local application data dir.
        /// </summary>
        /// <returns></returns>
        public static String GetLocalApplicationDataDir()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + AppFilePath;
        }

        /// <summary>
        /// Gets the personalization config.
        /// </summary>
        /// <value>The personalization config.</value>
        public static System.Configuration.Configuration PersonalizationConfig
        {
            get
            {
                var fileMap = new ExeConfigurationFileMap();
                fileMap.ExeConfigFilename = GetLocalApplicationDataDir() + PersonalizationFileName;
                System.Configuration.Configuration config;
                try
                {
                    config = ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);
                }
                catch
                {
                    File.Delete(fileMap.ExeConfigFilename);
                    config = ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);
                }
                if (!config.HasFile)
                {
                    config.AppSettings.Settings.Add("currentLanguage", "en-US");
                    config.AppSettings.Settings.Add("currentDirectory", Environment.GetFolderPath(Environment.SpecialFolder.Personal));
                    config.Save(ConfigurationSaveMode.Modified);
                }
                return config;
            }
        }

        /// <summary>
        /// Gran full access privilege to everyone.
        /// </summary>
        /// <param name="filename">The filename.</param>
        public static void GrantFullAccessPrivilegeToEveryone(String filename)
        {
            var fileInfo = new FileInfo(filename);
            var fileAcl = fileInfo.GetAccessControl();
            // Well-known SIDs, so the groups are found whatever the language of Windows is.
            fileAcl.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), FileSystemRights.FullControl, AccessControlType.Allow));
            fileAcl.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null), FileSystemRights.FullControl, AccessControlType.Allow));
            fileInfo.SetAccessControl(fileAcl);
        }

    }
}
