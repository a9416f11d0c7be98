/*
 * Holds the bindable state of one networked unit for a WPF view: its connection details, role,
 * firmware and revision, status flags, static IP settings, display size and rotation, and
 * authentication progress. Each setter returns early when the value is unchanged, so
 * PropertyChanged fires only on real changes. Setters whose value feeds a computed property also
 * raise that property's name, which keeps ConnectionSummary and SlaveHasRemote current without
 * backing fields. Validation messages are not produced here: callers push them in through AddError
 * and RemoveError, and bindings read them back through GetErrors and HasErrors.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net.NetworkInformation;
using System.Windows;

using SELVEVIK.Models;

namespace SELVEVIK.Controls.UserControls.Network
{
    /// <summary>
    /// Both interfaces share one instance, so a bound control gets change and error notifications
    /// from the same source. No setter validates its own input, so a value shows as invalid only
    /// after a caller adds an error for its property name.
    /// </summary>
    public class NetworkConfigurationViewModel : INotifyPropertyChanged, INotifyDataErrorInfo
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Maps a property name to its messages, with hard errors kept ahead of warnings in each
        /// list. No key is ever left with an empty list, because AddError always adds to a list it
        /// creates and RemoveError drops a key once its list empties. HasErrors relies on this. A
        /// null property name throws, since Dictionary rejects null keys.
        /// </summary>
        private readonly Dictionary<string, List<string>> errors = new Dictionary<string, List<string>>();

        private string connectionId;
        private int id;
        private string address;
        private ushort port;
        /// <summary>
        /// The parsed MAC and its text form in macAddress are stored separately, and setting one
        /// never updates the other.
        /// </summary>
        private PhysicalAddress mac;
        private string macAddress;
        private string name;
        private Role? role;
        private Mode mode;
        private bool canStream;
        private bool hasRemote;
        private bool isOnline;
        private bool hasFactoryData;
        private System.Version firmware;
        private System.Version revision;
        private NetworkConfigurationStatus status;
        private bool isCheckingStatus;
        private string wallPanelId;
        private bool isAssigned;
        private bool isUpdateRequired;
        private string playingContent;
        private bool dhcp;
        private string staticIp;
        private string staticSubnet;
        private string staticGateway;
        private System.Windows.Size dimension;
        private int rotation;
        private bool isAuthenticated;
        private NetworkConfiguration configuration;
        private bool isAuthenticating;
        private bool hasAuthenticationError;
        /// <summary>
        /// Typed as object, so a binding can be given either a plain string or richer content to
        /// show.
        /// </summary>
        private object authenticationErrorMessage;

        public string ConnectionId
        {
            get => this.connectionId;
            set
            {
                // The comparison is ordinal, so values that differ only in case count as a change.
                // Two nulls count as equal, and no event is raised for them.
                if (string.Equals(this.connectionId, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                this.connectionId = value;
                this.OnPropertyChanged("ConnectionId");
            }
        }

        public int Id
        {
            get => this.id;
            set
            {
                if (this.id == value)
                {
                    return;
                }

                this.id = value;
                this.OnPropertyChanged("Id");
            }
        }

        public string Address
        {
            get => this.address;
            set
            {
                if (string.Equals(this.address, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                this.address = value;
                // ConnectionSummary has no field of its own and is built partly from Address, so
                // the view must be told to read it again.
                this.OnPropertyChanged("ConnectionSummary");
                this.OnPropertyChanged("Address");
            }
        }

        public ushort Port
        {
            get => this.port;
            set
            {
                if (this.port == value)
                {
                    return;
                }

                this.port = value;
                // The port decides whether a ":port" suffix appears in ConnectionSummary, so the
                // summary is refreshed here too.
                this.OnPropertyChanged("ConnectionSummary");
                this.OnPropertyChanged("Port");
            }
        }

        public PhysicalAddress Mac
        {
            get => this.mac;
            set
            {
                // The check is by reference, so a new PhysicalAddress with the same bytes still
                // counts as a change and raises Mac.
                if (ReferenceEquals(this.mac, value))
                {
                    return;
                }

                this.mac = value;
                this.OnPropertyChanged("Mac");
            }
        }

        public string MacAddress
        {
            get => this.macAddress;
            set
            {
                if (string.Equals(this.macAddress, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                this.macAddress = value;
                this.OnPropertyChanged("MacAddress");
            }
        }

        public string Name
        {
            get => this.name;
            set
            {
                if (string.Equals(this.name, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                this.name = value;
                this.OnPropertyChanged("Name");
            }
        }

        public Role? Role
        {
            get => this.role;
            set
            {
                // Nullable.Equals treats two nulls as equal and otherwise compares the enum
                // values, so clearing an already-null role raises nothing.
                if (System.Nullable.Equals(this.role, value))
                {
                    return;
                }

                this.role = value;
                // The role is shown in ConnectionSummary and gates SlaveHasRemote, so both
                // computed properties are raised before Role itself.
                this.OnPropertyChanged("ConnectionSummary");
                this.OnPropertyChanged("SlaveHasRemote");
                this.OnPropertyChanged("Role");
            }
        }

        public Mode Mode
        {
            get => this.mode;
            set
            {
                if (this.mode == value)
                {
                    return;
                }

                this.mode = value;
                this.OnPropertyChanged("Mode");
            }
        }

        public bool CanStream
        {
            get => this.canStream;
            set
            {
                if (this.canStream == value)
                {
                    return;
                }

                this.canStream = value;
                this.OnPropertyChanged("CanStream");
            }
        }

        public bool HasRemote
        {
            get => this.hasRemote;
            set
            {
                if (this.hasRemote == value)
                {
                    return;
                }

                this.hasRemote = value;
                // SlaveHasRemote is computed from this flag, so it needs its own notification.
                this.OnPropertyChanged("SlaveHasRemote");
                this.OnPropertyChanged("HasRemote");
            }
        }

        public bool IsOnline
        {
            get => this.isOnline;
            set
            {
                if (this.isOnline == value)
                {
                    return;
                }

                this.isOnline = value;
                this.OnPropertyChanged("IsOnline");
            }
        }

        public bool HasFactoryData
        {
            get => this.hasFactoryData;
            set
            {
                if (this.hasFactoryData == value)
                {
                    return;
                }

                this.hasFactoryData = value;
                this.OnPropertyChanged("HasFactoryData");
            }
        }

        public System.Version Firmware
        {
            get => this.firmware;
            set
            {
                // System.Version overloads == to compare component values and to handle null, so
                // an equal version in a new instance raises nothing.
                if (this.firmware == value)
                {
                    return;
                }

                this.firmware = value;
                this.OnPropertyChanged("Firmware");
            }
        }

        public System.Version Revision
        {
            get => this.revision;
            set
            {
                if (this.revision == value)
                {
                    return;
                }

                this.revision = value;
                // The revision decides whether the role prefix appears in ConnectionSummary.
                this.OnPropertyChanged("ConnectionSummary");
                this.OnPropertyChanged("Revision");
            }
        }

        public NetworkConfigurationStatus Status
        {
            get => this.status;
            set
            {
                if (this.status == value)
                {
                    return;
                }

                this.status = value;
                this.OnPropertyChanged("Status");
            }
        }

        public bool IsCheckingStatus
        {
            get => this.isCheckingStatus;
            set
            {
                if (this.isCheckingStatus == value)
                {
                    return;
                }

                this.isCheckingStatus = value;
                this.OnPropertyChanged("IsCheckingStatus");
            }
        }

        public string WallPanelId
        {
            get => this.wallPanelId;
            set
            {
                if (string.Equals(this.wallPanelId, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                this.wallPanelId = value;
                this.OnPropertyChanged("WallPanelId");
            }
        }

        public bool IsAssigned
        {
            get => this.isAssigned;
            set
            {
                if (this.isAssigned == value)
                {
                    return;
                }

                this.isAssigned = value;
                this.OnPropertyChanged("IsAssigned");
            }
        }

        public bool IsUpdateRequired
        {
            get => this.isUpdateRequired;
            set
            {
                if (this.isUpdateRequired == value)
                {
                    return;
                }

                this.isUpdateRequired = value;
                this.OnPropertyChanged("IsUpdateRequired");
            }
        }

        public string PlayingContent
        {
            get => this.playingContent;
            set
            {
                if (string.Equals(this.playingContent, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                this.playingContent = value;
                this.OnPropertyChanged("PlayingContent");
            }
        }

        public bool Dhcp
        {
            get => this.dhcp;
            set
            {
                if (this.dhcp == value)
                {
                    return;
                }

                this.dhcp = value;
                this.OnPropertyChanged("Dhcp");
            }
        }

        public string StaticIp
        {
            get => this.staticIp;
            set
            {
                if (string.Equals(this.staticIp, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                this.staticIp = value;
                this.OnPropertyChanged("StaticIp");
            }
        }

        public string StaticSubnet
        {
            get => this.staticSubnet;
            set
            {
                if (string.Equals(this.staticSubnet, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                this.staticSubnet = value;
                this.OnPropertyChanged("StaticSubnet");
            }
        }

        public string StaticGateway
        {
            get => this.staticGateway;
            set
            {
                if (string.Equals(this.staticGateway, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                this.staticGateway = value;
                this.OnPropertyChanged("StaticGateway");
            }
        }

        public System.Windows.Size Dimension
        {
            get => this.dimension;
            set
            {
                // Size.Equals compares width and height, so a new Size with the same numbers is
                // treated as unchanged.
                if (System.Windows.Size.Equals(this.dimension, value))
                {
                    return;
                }

                this.dimension = value;
                this.OnPropertyChanged("Dimension");
            }
        }

        public int Rotation
        {
            get => this.rotation;
            set
            {
                if (this.rotation == value)
                {
                    return;
                }

                this.rotation = value;
                this.OnPropertyChanged("Rotation");
            }
        }

        public bool IsAuthenticated
        {
            get => this.isAuthenticated;
            set
            {
                if (this.isAuthenticated == value)
                {
                    return;
                }

                this.isAuthenticated = value;
                this.OnPropertyChanged("IsAuthenticated");
            }
        }

        public NetworkConfiguration Configuration
        {
            get => this.configuration;
            set
            {
                if (this.configuration == value)
                {
                    return;
                }

                this.configuration = value;
                this.OnPropertyChanged("Configuration");
            }
        }

        public string ConnectionSummary
        {
            get
            {
                string summary = null;
                // A null Revision fails this comparison, so no role part is added. A two-part
                // version such as 3.0 has build -1, so it sorts below 3.0.0 and is treated as
                // older.
                if (this.Revision >= new System.Version(3, 0, 0))
                {
                    summary = $"{summary}{this.Role}";
                }

                // summary is non-null only when the revision check passed, so the separator
                // appears only in that case.
                if (summary != null)
                {
                    summary = $"{summary} - ";
                }

                // A null Address adds nothing here, so the result can be empty or end with the
                // separator.
                summary = $"{summary}{this.Address}";

                // Port 80 is left out of the text. Any other value, including 0 before a port is
                // set, is appended after a colon.
                if (this.Port != 80)
                {
                    summary = $"{summary}:{this.Port}";
                }

                return summary;
            }
        }

        public bool IsAuthenticating
        {
            get => this.isAuthenticating;
            set
            {
                if (this.isAuthenticating == value)
                {
                    return;
                }

                this.isAuthenticating = value;
                this.OnPropertyChanged("IsAuthenticating");
            }
        }

        public bool HasAuthenticationError
        {
            get => this.hasAuthenticationError;
            set
            {
                if (this.hasAuthenticationError == value)
                {
                    return;
                }

                this.hasAuthenticationError = value;
                this.OnPropertyChanged("HasAuthenticationError");
            }
        }

        public object AuthenticationErrorMessage
        {
            get => this.authenticationErrorMessage;
            set
            {
                // object.Equals handles null on either side and then uses the stored message's own
                // Equals, so an equal string in a new instance raises nothing.
                if (object.Equals(this.authenticationErrorMessage, value))
                {
                    return;
                }

                this.authenticationErrorMessage = value;
                this.OnPropertyChanged("AuthenticationErrorMessage");
            }
        }

        /// <summary>
        /// Raised by name from the Role and HasRemote setters, the only inputs it reads. It is
        /// false when Role is null. The type is written as Models.Role because the property named
        /// Role hides the enum name.
        /// </summary>
        public bool SlaveHasRemote => this.HasRemote && this.Role == Models.Role.Slave;

        /// <summary>
        /// Hard errors are inserted at index 0 and warnings are appended, so a binding that shows
        /// the first entry shows the most recent hard error before any warning. A message already
        /// listed for the property is ignored and raises no ErrorsChanged.
        /// </summary>
        public void AddError(string propertyName, string error, bool isWarning = false)
        {
            if (!this.errors.ContainsKey(propertyName))
            {
                this.errors[propertyName] = new List<string>();
            }

            if (!this.errors[propertyName].Contains(error))
            {
                if (isWarning)
                {
                    this.errors[propertyName].Add(error);
                }
                else
                {
                    this.errors[propertyName].Insert(0, error);
                }

                this.RaiseErrorsChanged(propertyName);
            }
        }

        /// <summary>
        /// Clears every message for the property at once. ErrorsChanged is raised only when
        /// something was actually removed.
        /// </summary>
        public void RemoveError(string propertyName)
        {
            if (!this.errors.ContainsKey(propertyName))
            {
                return;
            }

            this.errors.Remove(propertyName);
            this.RaiseErrorsChanged(propertyName);
        }

        /// <summary>
        /// Removes one message. If it was the last, the key is dropped as well, so HasErrors can
        /// become false. Unknown properties and absent messages return quietly with no event.
        /// </summary>
        public void RemoveError(string propertyName, string error)
        {
            if (!this.errors.ContainsKey(propertyName) || !this.errors[propertyName].Contains(error))
            {
                return;
            }

            this.errors[propertyName].Remove(error);
            if (this.errors[propertyName].Count == 0)
            {
                this.errors.Remove(propertyName);
            }

            this.RaiseErrorsChanged(propertyName);
        }

        /// <summary>
        /// Public so a caller can ask bindings to re-query a property's errors, even when the error
        /// list did not change.
        /// </summary>
        public void RaiseErrorsChanged(string propertyName)
        {
            this.ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }

        public event System.EventHandler<System.ComponentModel.DataErrorsChangedEventArgs> ErrorsChanged;

        /// <summary>
        /// Returns null for a null or empty name, so no object-level errors are ever reported. It
        /// also returns null for a property with no messages. Otherwise it returns the stored list
        /// itself, errors first and then warnings.
        /// </summary>
        public System.Collections.IEnumerable GetErrors(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName) || !this.errors.ContainsKey(propertyName))
            {
                return null;
            }

            return this.errors[propertyName];
        }

        /// <summary>
        /// True while any property has at least one message, which holds because emptied keys are
        /// always removed.
        /// </summary>
        public bool HasErrors => this.errors.Count > 0;

        /// <summary>
        /// Virtual so a subclass can add behaviour on every notification. The name is passed
        /// through unchecked, so it must match a property for bindings to react.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
