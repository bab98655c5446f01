/*
 * View model for the update dialog that reports the installed and latest software versions and
 * starts a download when one is available. The check runs on a background task as soon as the view
 * model is built and can run again through its command, with _isrequesting keeping two checks from
 * overlapping. If the check completes, the status text, download flag and both versions are filled
 * from SoftwareUpdateService. If it throws, a continuation shows a version-not-found status,
 * disables download and marks the exception handled. The download runs on a thread-pool thread,
 * and its errors are only logged.
 */
using System;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.Practices.ServiceLocation;
using Thorlabs.WPF.SharedLibrary.Logger;
using Thorlabs.WPF.SharedLibrary.Localization;
using Thorlabs.WPF.SharedLibrary.SoftwareUpdate;
using Thorlabs.WPF.SharedLibrary;
using System.Threading.Tasks;

namespace Thorlabs.WPF.LCTF.ViewModel
{
    public class UpdateViewModel : ViewModelBase
    {
        #region Fields
        private ILocalizationService localizationService=null;
        private SoftwareUpdateService softwareUpdateService = null;

        /// <summary>
        /// Set when a check starts and cleared at the end of both the success and failure paths, so
        /// a failed check never blocks the next one.
        /// </summary>
        private bool _isrequesting = false;
        private bool _isDownloadSoftwareEnable = false;
        private string _softwareStatus = null;
        private string _currentSoftwareVersion = null;
        private string _latestSoftwareVersion = null;
        #endregion

        #region Properties
        /// <summary> Gets or sets the is Download Software enable.</summary>
        public bool IsDownloadSoftwareEnable
        {
            get
            { return _isDownloadSoftwareEnable; }

            set
            {
                // Each setter returns early on an unchanged value, so repeated checks with the
                // same result raise no PropertyChanged.
                if (_isDownloadSoftwareEnable == value) return;
                _isDownloadSoftwareEnable = value;
                this.RaisePropertyChanged("IsDownloadSoftwareEnable");
            }
        }
        /// <summary> Gets or sets the Software status.</summary>
        public string SoftwareStatus
        {
            get
            { return _softwareStatus; }

            set
            {
                if (_softwareStatus == value) return;
                _softwareStatus = value;
                this.RaisePropertyChanged("SoftwareStatus");
            }
        }
        /// <summary> Gets or sets the current version of the Software.</summary>
        public string CurrentSoftwareVersion
        {
            get
            { return _currentSoftwareVersion; }

            set
            {
                if (_currentSoftwareVersion == value) return;
                _currentSoftwareVersion = value;
                this.RaisePropertyChanged("CurrentSoftwareVersion");
            }
        }
        /// <summary> Gets or sets the versionof the latest Software.</summary>
        public string LatestSoftwareVersion
        {
            get
            { return _latestSoftwareVersion; }

            set
            {
                if (_latestSoftwareVersion == value) return;
                _latestSoftwareVersion = value;
                this.RaisePropertyChanged("LatestSoftwareVersion");
            }
        }
        #endregion

        #region Commands

        /// <summary> Gets the  Check Software Update Command.</summary>
        public ICommand CheckSoftwareUpdateCommand
        {
            get;
            private set;
        }
        /// <summary> Gets the download Software Update Command.</summary>
        public ICommand DownloadSoftwareUpdateCommand
        {
            get;
            private set;
        }

        #endregion

        #region Construction

        /// <summary> Initializes a new instance of the  UpdateViewModel class. </summary>
        public UpdateViewModel()
        {
            CheckSoftwareUpdateCommand = new RelayCommand(OnCheckSoftwareUpdate);
            DownloadSoftwareUpdateCommand = new RelayCommand(OnDownloadSoftwareUpdate);

            // The services must be set before the check below runs, because the background task
            // reads both of them.
            softwareUpdateService = new SoftwareUpdateService();
            localizationService = ServiceLocator.Current.GetInstance<ILocalizationService>();

            // The first check starts during construction, so the dialog begins querying before the
            // user presses anything.
            OnCheckSoftwareUpdate();

        }
        #endregion
        #region Methods
        private void OnCheckSoftwareUpdate()
        {
            // A check requested while one is still running is dropped, not queued.
            if (_isrequesting) return;
            _isrequesting = true;
            // Properties are set from inside the task, so the view receives their change
            // notifications from a background thread.
            Task task = Task.Factory.StartNew(() =>
            {
                CurrentSoftwareVersion = softwareUpdateService.CurVersion;
                if (softwareUpdateService.IsUpdateAvailable())
                {
                    SoftwareStatus = localizationService.GetString("CanUpdate");
                    IsDownloadSoftwareEnable = true;
                }
                else
                {
                    SoftwareStatus = localizationService.GetString("LatestVersionMsg");
                    IsDownloadSoftwareEnable = false;
                }
                // The latest version is read only after IsUpdateAvailable, which is assumed to be
                // what fills it in.
                LatestSoftwareVersion = softwareUpdateService.LatestVersion;
                _isrequesting = false;
            }).ContinueWith((t) =>
            {
                // Runs only when the check threw; it overwrites anything set before the throw, so
                // a partial result is never left on screen.
                SoftwareStatus = localizationService.GetString("VersionNotFound");
                IsDownloadSoftwareEnable = false;
                CurrentSoftwareVersion = softwareUpdateService.CurVersion;
                LatestSoftwareVersion = "";
                _isrequesting = false;
                // Handle returning true for every inner exception marks the whole fault observed,
                // so it is not rethrown later as an unobserved task exception.
                t.Exception.Handle((x) =>
                {
                    return true;
                });
            }, TaskContinuationOptions.NotOnRanToCompletion);
        }
        private void OnDownloadSoftwareUpdate()
        {
            // A second click starts a second download, because no guard like _isrequesting is used
            // here.
            System.Threading.ThreadPool.QueueUserWorkItem((x) =>
            {
                try
                {
                    softwareUpdateService.DownloadUpdate();
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex);
                }
            });
        }
        #endregion
    }
}
