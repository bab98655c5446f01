using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Linq;

namespace Thorlabs.WPF.SharedLibrary.SoftwareUpdate
{
    /// <summary>
    /// This is the stub to process the software update
    ///.
    /// </summary>
    public class SoftwareUpdateService
    {
        private string _curVersion = string.Empty;
        private string _checkUptUrl = string.Empty;
        private string _serverVersion = string.Empty;
        private string _downloadLink = string.Empty;

        static SoftwareUpdateService()
        {
            System.Net.ServicePointManager.Expect100Continue = true;
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Ssl3
                                                              | System.Net.SecurityProtocolType.Tls
                                                              | System.Net.SecurityProtocolType.Tls12;

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SoftwareUpdateService"/> class.
        /// </summary>
        public SoftwareUpdateService()
        {
            _curVersion = ThorlabsProduct.AppConfig.AppSettings.Settings["Version"].Value;
            _checkUptUrl = ThorlabsProduct.AppConfig.AppSettings.Settings["CheckUpdateUrl"].Value;
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="SoftwareUpdateService"/> class.
        /// </summary>
        /// <param name="version">The version.</param>
        /// <param name="url">The URL.</param>
        public SoftwareUpdateService(string version, string url)
        {
            _curVersion = version;
            _checkUptUrl = url;
        }

        /// <summary>
        /// Gets the current version.
        /// </summary>
        /// <value>The current version.</value>
        public string CurVersion
        {
            get { return _curVersion; }
        }

        /// <summary>
        /// Gets the version of the latest.
        /// </summary>
        /// <value>The version of the latest.</value>
        public string LatestVersion
        {
            get { return _serverVersion; }
        }

        /// <summary>
        /// Ises the update available.
        /// </summary>
        /// <returns></returns>
        public Boolean IsUpdateAvailable()
        {
            ParseUpdateInfo(GetServerUpdateInfo());
            return CompareVersion(_serverVersion, _curVersion);
        }

        /// <summary>
        /// Gets the server update information.
        /// </summary>
        /// <returns></returns>
        private string GetServerUpdateInfo()
        {
            var request = (HttpWebRequest)WebRequest.Create(_checkUptUrl);
            request.Timeout = 3000;
            using (var res = (HttpWebResponse)request.GetResponse())
            using (var reader = new StreamReader(res.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Parses the update information.
        /// </summary>
        /// <param name="strHtml">The string HTML.</param>

        #region private method
        private void ParseUpdateInfo(string strHtml)
        {
            TextReader tr = new StringReader(strHtml.Trim());
            XDocument xDoc = XDocument.Load(tr, LoadOptions.None);
            XElement verEle = xDoc.Descendants("VersionNumber").FirstOrDefault();
            if (verEle != null)
            {
                _serverVersion  = verEle.Value;
            }

            verEle = xDoc.Descendants("DownloadLink").FirstOrDefault();
            if (verEle != null)
            {
                _downloadLink = verEle.Value;
            }

        }

        /// <summary>
        /// Compares the version.
        /// </summary>
        /// <param name="version1">The version1.</param>
        /// <param name="version2">The version2.</param>
        /// <returns></returns>
        private bool CompareVersion(string version1, string version2)
        {
            var v1 = version1.Split('.');
            var v2 = version2.Split('.');
            var minLen = (v1.Length < v2.Length) ? v1.Length : v2.Length;
            for (var i = 0; i < minLen; i++)
            {
                var v1Val = Convert.ToInt32(v1[i]);
                var v2Val = Convert.ToInt32(v2[i]);
                if (v1Val > v2Val)
                {
                    return true;
                }
                if (v1Val < v2Val)
                {
                    return false;
                }
            }
            if (v1.Length > v2.Length)
            {
                return true;
            }
            return false;
        }
        #endregion

        #region public method

        /// <summary>
        /// Downloads the update.
        /// </summary>
        public void DownloadUpdate()
        {
            if (string.IsNullOrEmpty(_downloadLink))
            {
                return;
            }

            Uri downloadUri;
            if (!Uri.TryCreate(_downloadLink.Trim(), UriKind.Absolute, out downloadUri)
                || (downloadUri.Scheme != Uri.UriSchemeHttp && downloadUri.Scheme != Uri.UriSchemeHttps))
            {
                return;
            }

            ProcessStartInfo info = new ProcessStartInfo
            {
                WindowStyle = ProcessWindowStyle.Normal,
                UseShellExecute = true,
                FileName = downloadUri.AbsoluteUri,
                ErrorDialog = true
            };
            Process.Start(info);
        }

        #endregion
    }
}
