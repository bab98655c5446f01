/*
 * Shows the product's error log in a collapsible support window and lets the user copy it to the
 * clipboard or save it as a text file. The constructor binds the expander header text, loads the
 * log file from the local application data folder into the rich text box, and disables Copy and
 * Save while the placeholder paragraph from the XAML is still shown. Save goes through a dialog
 * loop that keeps asking until the user cancels or picks a file that passes the probe in
 * IsFileGoodForWriting. The expander handlers resize the window between a compact and an expanded
 * height.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using Thorlabs.WPF.SharedLibrary.Converter;
using Thorlabs.WPF.SharedLibrary.Localization;
using Thorlabs.WPF.SharedLibrary.Logger;

namespace Thorlabs.WPF.SharedLibrary.Control
{
    /// <summary>
    /// Interaction logic for SupportWindow.xaml
    /// </summary>
    public partial class SupportWindow 
    {
        public SupportWindow(SupportWindowParameters param)
        {
            // Must run first, because every later step uses elements created from the XAML.
            InitializeComponent();

            // Falls back to the "more" text so that the converter parameter below always has two
            // non-empty parts around the '|'.
            if (string.IsNullOrEmpty(param.LessButtonString))
            {
                param.LessButtonString = param.MoreButtonString;
            }

            DataContext = param;

            ILocalizationService provider = LocalizationService.GetInstance();

            // The header text follows myExpander.IsExpanded; the converter gets both localized
            // strings joined by '|', e.g. "Less|More".
            ExpanderText.SetBinding(TextBlock.TextProperty, new Binding
            {
                Source = myExpander,
                Path = new PropertyPath(Expander.IsExpandedProperty),
                Converter = new BoolToStringConverter(),
                ConverterParameter = provider.GetString(param.LessButtonString) + "|" + provider.GetString(param.MoreButtonString)
            });

            // If the log file exists, LoadLogContent replaces the placeholder, so the check below
            // sees the log text instead.
            LoadLogContent();
            var s = new TextRange(flowDocument.ContentStart, flowDocument.ContentEnd).Text;
            // Any document containing this phrase disables both buttons, including a loaded log
            // file that happens to contain it.
            if (s.Contains("No Error log found."))
            {
                CopyLogButton.IsEnabled = false;
                SaveLogButton.IsEnabled = false;
            }

            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            Icon = new BitmapImage(new Uri(ThorlabsProduct.ProductIcoUri));
        }

        private void LoadLogContent()
        {
            // The log is read from the file "log.txt" in the folder returned by
            // ThorlabsProduct.GetLocalApplicationDataDir().
            var filePath = System.IO.Path.Combine(ThorlabsProduct.GetLocalApplicationDataDir(), "log.txt");

            if (File.Exists(filePath))
            {
                // When the file is missing, nothing is cleared and the XAML placeholder stays.
                richTextBox1.Document.Blocks.Clear();
                // The file is loaded into a fresh FlowDocument as plain text, and that document is
                // then put in place of the old one.
                var document = new FlowDocument();
                var textRange = new TextRange(document.ContentStart, document.ContentEnd);
                if (textRange.CanLoad(DataFormats.Text))
                {
                    using (FileStream fStream = new FileStream(filePath, FileMode.Open))
                    {
                        textRange.Load(fStream, DataFormats.Text);
                    }
                }

                richTextBox1.Document = document;
            }
        }

        private void CopyLogButton_Click(object sender, RoutedEventArgs e)
        {
            var textRange = new TextRange(richTextBox1.Document.ContentStart, richTextBox1.Document.ContentEnd);
            // Copies the whole visible document as plain text, whether it holds the loaded log or
            // the placeholder.
            Clipboard.SetDataObject(textRange.Text);
        }


        private void SaveLogButton_Click(object sender, RoutedEventArgs e)
        {
            string path;
            if (GetAndCheckPath("TXT | *.txt", out path))
            {
                // FileMode.Create overwrites an existing file at the chosen path, and the document
                // is written as plain text.
                using (FileStream fStream = new FileStream(path, FileMode.Create))
                {
                    var textRange = new TextRange(richTextBox1.Document.ContentStart, richTextBox1.Document.ContentEnd);
                    textRange.Save(fStream, DataFormats.Text);
                }
            }
        }

        public Microsoft.Win32.SaveFileDialog CreateFileDialog(string filter)
        {
            // Configure save file dialog box
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.Filter = filter;
            // The dialog opens in the user's Desktop folder.
            dlg.InitialDirectory = System.Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

            return dlg;
        }

        private bool GetAndCheckPath(string filter,out string path)
        {
            bool toReturn = false;
            bool canceled = false;

            var saveDialog = CreateFileDialog(filter);

            path = null;
            // Shows the same dialog again after every rejected file. Returns true with the chosen
            // path, or false with path left null once the user cancels.
            while (!canceled)
            {
                var result = saveDialog.ShowDialog();

                if (result.GetValueOrDefault())
                {
                    if (IsFileGoodForWriting(saveDialog.FileName))
                    {
                        path = saveDialog.FileName;
                        canceled = true;
                        toReturn = true;
                    }
                    else
                    {
                        MessageBox.Show("File is inaccesible for writing or you can not create file in this location, please choose another one.");
                        continue;
                    }
                }
                else
                {
                    canceled = true;
                }
            }
            return toReturn;
        }

        public static bool IsFileGoodForWriting(string filePath)
        {
            FileStream stream = null;
            FileInfo file = new System.IO.FileInfo(filePath);

            try
            {
                // Opens the file for reading with FileShare.None, so a file another process holds
                // open makes the call throw. OpenOrCreate means a missing file is created by this
                // check.
                stream = file.Open(System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Read, System.IO.FileShare.None);
            }
            catch (Exception) // no need to care what the exception is
            {
                return false;
            }
            finally
            {
                // Closes the stream in every case, so the file is not left locked before the
                // caller writes to it.
                if (stream != null)
                    stream.Close();
            }
            return true;
        }

        private void myExpander_Collapsed(object sender, RoutedEventArgs e)
        {
            // 100 matches the window height declared in the XAML.
            Height = 100;
        }

        private void myExpander_Expanded(object sender, RoutedEventArgs e)
        {
            Height = 480;
            // Scrolls to the end so the last lines of the log are in view when the panel opens.
            richTextBox1.ScrollToEnd();
        }

    }
}
