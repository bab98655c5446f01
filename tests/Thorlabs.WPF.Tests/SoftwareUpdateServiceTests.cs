/*
 * Tests SoftwareUpdateService against a local HttpListener that answers one request with an XML
 * version number and download link. An update is reported only when that version is newer than the
 * current one, and LatestVersion takes the served text. A port with nothing listening makes the
 * check throw a WebException.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Thorlabs.WPF.SharedLibrary.SoftwareUpdate;
using Xunit;

namespace Thorlabs.WPF.Tests
{
    public class SoftwareUpdateServiceTests
    {
        /// <summary>
        /// Binding to port 0 lets the system pick an unused port, which is read back and released
        /// so the test can use it.
        /// </summary>
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Theory]
        [InlineData("1.3.0", true)]
        [InlineData("1.2.0", false)]
        [InlineData("1.1.9", false)]
        public async Task IsUpdateAvailable_ComparesServerVersionWithCurrent(string serverVersion, bool expected)
        {
            string url = "http://127.0.0.1:" + FreePort() + "/update/";
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(url);
                listener.Start();
                // GetContext blocks until the service's request arrives, so the single reply is
                // served on a pool thread.
                Task serve = Task.Run(() =>
                {
                    HttpListenerContext context = listener.GetContext();
                    byte[] body = Encoding.UTF8.GetBytes("<Update><VersionNumber>" + serverVersion + "</VersionNumber><DownloadLink>http://127.0.0.1/setup.exe</DownloadLink></Update>");
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                });
                // With current version 1.2.0, a served 1.3.0 is newer and gives true, while 1.2.0
                // (equal) and 1.1.9 (older) give false.
                var service = new SoftwareUpdateService("1.2.0", url);

                Assert.Equal(expected, service.IsUpdateAvailable());
                Assert.Equal(serverVersion, service.LatestVersion);
                // Awaiting the serve task surfaces any error the listener side hit.
                await serve;
            }
        }

        [Fact]
        public void IsUpdateAvailable_NothingAnswers_Throws()
        {
            var service = new SoftwareUpdateService("1.2.0", "http://127.0.0.1:" + FreePort() + "/update/");

            Assert.ThrowsAny<WebException>(() => service.IsUpdateAvailable());
        }
    }
}
