/*
 * Provides an image that opens the address or file in NavigateUri through the Windows shell when
 * it is clicked. It shows a hand cursor. The process starts on a thread-pool thread so the click
 * does not wait for the launch, and any launch failure is written to the log.
 */
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Thorlabs.WPF.SharedLibrary.Logger;

namespace Thorlabs.WPF.SharedLibrary.Control
{
    public class HyperlinkImage : Image
    {

        public static readonly DependencyProperty NavigateUriProperty = DependencyProperty.Register("NavigateUri", typeof(string), typeof(HyperlinkImage));

        public string NavigateUri
        {
            get { return (string)GetValue(NavigateUriProperty); }
            set { SetValue(NavigateUriProperty, value); }
        }

        public HyperlinkImage()
        {
            Cursor = Cursors.Hand;
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);

            // Reads the dependency property here on the UI thread, because the worker below may
            // not call GetValue. The lambda uses this local copy.
            string url = NavigateUri;
           
            ThreadPool.QueueUserWorkItem((w) =>
                {
                    try
                    {
                        // UseShellExecute lets the shell choose the program for the value.
                        // ErrorDialog asks Windows to show its own error dialog if the start
                        // fails. A null or empty value throws, and the error is logged.
                        var proc = new Process
                        {
                            StartInfo = {WindowStyle = ProcessWindowStyle.Normal, UseShellExecute = true, FileName = url, ErrorDialog = true}
                        };
                        proc.Start();
                        proc.Dispose();
                    }
                    catch (System.Exception ex)
                    {
                        LogHelper.Error(ex);
                    }
                });
        }
    }
}
