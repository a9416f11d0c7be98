/*
 * Holds the bindable state of one upload target: its identity, whether it is supported, connected
 * and authorized, and the progress of an upload. Each setter compares the new value with the
 * stored one and raises PropertyChanged only on a real change, so repeated assignments of the same
 * value stay silent. Message has no backing field and is computed from three flags, so those
 * flags' setters also announce "Message" to make bound views re-read it. No call order is required
 * between the properties.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using SELVEVIK.Models;

namespace SELVEVIK.Controls.UserControls.Upload
{
    public class UploadConfiguration : INotifyPropertyChanged
    {
        private int _id;
        private string _name;
        private string _address;
        private bool _isCheckingStatus;
        private NetworkConfigurationStatus _status;
        private bool _isAuthorized;
        private bool _isConnected;
        private bool _isSupported;
        private bool _isUploading;
        private double _uploadProgress;
        private TimeSpan _uploadTimeLeft;
        private bool _isAssigned;

        public event PropertyChangedEventHandler PropertyChanged;

        public int Id
        {
            get { return _id; }
            set
            {
                if (_id == value) return;
                _id = value;
                OnPropertyChanged();
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                // The static ordinal comparison accepts null on either side: null to null raises
                // nothing, while null to "" counts as a change.
                if (string.Equals(_name, value, StringComparison.Ordinal)) return;
                _name = value;
                OnPropertyChanged();
            }
        }

        public string Address
        {
            get { return _address; }
            set
            {
                if (string.Equals(_address, value, StringComparison.Ordinal)) return;
                _address = value;
                OnPropertyChanged();
            }
        }

        public bool IsCheckingStatus
        {
            get { return _isCheckingStatus; }
            set
            {
                if (_isCheckingStatus == value) return;
                _isCheckingStatus = value;
                OnPropertyChanged();
            }
        }

        public NetworkConfigurationStatus Status
        {
            get { return _status; }
            set
            {
                if (_status == value) return;
                _status = value;
                OnPropertyChanged();
            }
        }

        public bool IsAuthorized
        {
            get { return _isAuthorized; }
            set
            {
                if (_isAuthorized == value) return;
                _isAuthorized = value;
                // Message has no setter of its own, so any flag it reads must raise its change
                // notification here.
                OnPropertyChanged("Message");
                OnPropertyChanged();
            }
        }

        public bool IsConnected
        {
            get { return _isConnected; }
            set
            {
                if (_isConnected == value) return;
                _isConnected = value;
                OnPropertyChanged("Message");
                OnPropertyChanged();
            }
        }

        public bool IsSupported
        {
            get { return _isSupported; }
            set
            {
                if (_isSupported == value) return;
                _isSupported = value;
                OnPropertyChanged("Message");
                OnPropertyChanged();
            }
        }

        public bool IsUploading
        {
            get { return _isUploading; }
            set
            {
                if (_isUploading == value) return;
                _isUploading = value;
                OnPropertyChanged();
            }
        }

        public string Message
        {
            get
            {
                // The checks run in priority order, so only the first failing flag is reported.
                // For example, IsSupported false and IsConnected false yields the unsupported
                // text. With all three flags true the result is null. A new instance has every
                // flag false, so it reports unsupported.
                if (!IsSupported) return "The panel is unsupported";
                if (!IsConnected) return "The panel is not connected";
                if (!IsAuthorized) return "Please login to connect to panel";
                return null;
            }
        }

        public double UploadProgress
        {
            get { return _uploadProgress; }
            set
            {
                // This is exact double equality, so even a tiny difference in progress raises a
                // notification.
                if (_uploadProgress == value) return;
                _uploadProgress = value;
                OnPropertyChanged();
            }
        }

        public TimeSpan UploadTimeLeft
        {
            get { return _uploadTimeLeft; }
            set
            {
                if (_uploadTimeLeft == value) return;
                _uploadTimeLeft = value;
                OnPropertyChanged();
            }
        }

        public bool IsAssigned
        {
            get { return _isAssigned; }
            set
            {
                if (_isAssigned == value) return;
                _isAssigned = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// When a setter calls this with no argument, CallerMemberName supplies that property's
        /// name. If nothing is subscribed, the null-conditional call does nothing. Handlers run
        /// synchronously on the thread that set the property.
        /// </summary>
        public virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
