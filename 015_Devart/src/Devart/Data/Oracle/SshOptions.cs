/*
 * Holds the settings for an SSH tunnel and reports each change to subscribers. Every constructor
 * chains down to the ten-argument one, which fills the fields directly, so building an instance
 * never fires Changed. Text getters turn a null field into an empty string, and each setter
 * compares through that getter, stores the new value and raises Changed with a display name only
 * when it differs. HasSettings and GetAuthMethod read the same getters, and SshOptionsConverter
 * rebuilds an instance from them for designer code.
 */
using System.ComponentModel;

using Devart.Security.Ssh;

namespace Devart.Data.Oracle
{
    /// <summary>
    /// SshOptionsConverter looks up the ten-argument constructor by its exact parameter types, so
    /// that signature must stay as it is for designer serialization to work.
    /// </summary>
    [TypeConverter(typeof(SshOptionsConverter))]
    internal sealed class SshOptions
    {
        /// <summary>
        /// Used by the parameterless and shorter constructors and by HasSettings, which counts any
        /// other port as a setting.
        /// </summary>
        internal const int DefaultPort = 22;

        private int port;
        private string host;
        private string user;
        private string password;
        private string cipherList;
        private string privateKey;
        private string passphrase;
        private SshAuthenticationType authenticationType;
        private string hostKey;
        private bool strictHostKeyChecking;

        /// <summary>
        /// Private; subscribers attach and detach only through AddChangedHandler and
        /// RemoveChangedHandler, and OnChanged is the single place it is raised.
        /// </summary>
        private event SshOptionsChangedHandler Changed;

        /// <summary>
        /// Sets the same defaults that HasSettings tests against; the text fields stay null and
        /// read back as empty strings.
        /// </summary>
        public SshOptions()
        {
            port = DefaultPort;
            authenticationType = SshAuthenticationType.Password;
        }

        /// <summary>
        /// Leaves Host null and uses port 22; each shorter constructor below adds one argument and
        /// passes null or the default for the rest.
        /// </summary>
        public SshOptions(string user, string password)
            : this(null, DefaultPort, user, password)
        {
        }

        public SshOptions(string host, string user, string password)
            : this(host, DefaultPort, user, password)
        {
        }

        public SshOptions(string host, int port, string user, string password)
            : this(host, port, user, password, null)
        {
        }

        public SshOptions(string host, int port, string user, string password, string cipherList)
            : this(host, port, user, password, cipherList, null)
        {
        }

        public SshOptions(string host, int port, string user, string password, string cipherList, string privateKey)
            : this(host, port, user, password, cipherList, privateKey, null)
        {
        }

        public SshOptions(string host, int port, string user, string password, string cipherList, string privateKey, string passphrase)
            : this(host, port, user, password, cipherList, privateKey, passphrase, SshAuthenticationType.Password)
        {
        }

        public SshOptions(string host, int port, string user, string password, string cipherList, string privateKey, string passphrase, SshAuthenticationType authenticationType)
            : this(host, port, user, password, cipherList, privateKey, passphrase, authenticationType, null)
        {
        }

        public SshOptions(string host, int port, string user, string password, string cipherList, string privateKey, string passphrase, SshAuthenticationType authenticationType, string hostKey)
            : this(host, port, user, password, cipherList, privateKey, passphrase, authenticationType, hostKey, false)
        {
        }

        /// <summary>
        /// Fields are assigned directly rather than through the setters, so no Changed event fires
        /// and null values are kept as they are.
        /// </summary>
        public SshOptions(string host, int port, string user, string password, string cipherList, string privateKey, string passphrase, SshAuthenticationType authenticationType, string hostKey, bool strictHostKeyChecking)
        {
            this.host = host;
            this.port = port;
            this.user = user;
            this.password = password;
            this.cipherList = cipherList;
            this.privateKey = privateKey;
            this.passphrase = passphrase;
            this.authenticationType = authenticationType;
            this.hostKey = hostKey;
            this.strictHostKeyChecking = strictHostKeyChecking;
        }

        /// <summary>
        /// Reads as empty when unset. Because the setter compares against this getter, assigning an
        /// empty string to a null field changes nothing and raises no event, while assigning null
        /// when the getter reads empty still stores null and raises Changed with a null value.
        /// </summary>
        public string Host
        {
            get
            {
                if (host == null)
                    return string.Empty;
                return host;
            }
            set
            {
                if (Host != value)
                {
                    host = value;
                    OnChanged("SSH Host", value);
                }
            }
        }

        /// <summary>
        /// No range check is made; any int is stored and reported.
        /// </summary>
        public int Port
        {
            get { return port; }
            set
            {
                if (Port != value)
                {
                    port = value;
                    OnChanged("SSH Port", value);
                }
            }
        }

        /// <summary>
        /// Follows the same null-to-empty and change-detection rules as Host, as do Password,
        /// CipherList, PrivateKey, Passphrase and HostKey.
        /// </summary>
        public string User
        {
            get
            {
                if (user == null)
                    return string.Empty;
                return user;
            }
            set
            {
                if (User != value)
                {
                    user = value;
                    OnChanged("SSH User", value);
                }
            }
        }

        public string Password
        {
            get
            {
                if (password == null)
                    return string.Empty;
                return password;
            }
            set
            {
                if (Password != value)
                {
                    password = value;
                    OnChanged("SSH Password", value);
                }
            }
        }

        public string CipherList
        {
            get
            {
                if (cipherList == null)
                    return string.Empty;
                return cipherList;
            }
            set
            {
                if (CipherList != value)
                {
                    cipherList = value;
                    OnChanged("SSH Cipher List", value);
                }
            }
        }

        public string PrivateKey
        {
            get
            {
                if (privateKey == null)
                    return string.Empty;
                return privateKey;
            }
            set
            {
                if (PrivateKey != value)
                {
                    privateKey = value;
                    OnChanged("SSH Private Key", value);
                }
            }
        }

        public string Passphrase
        {
            get
            {
                if (passphrase == null)
                    return string.Empty;
                return passphrase;
            }
            set
            {
                if (Passphrase != value)
                {
                    passphrase = value;
                    OnChanged("SSH Passphrase", value);
                }
            }
        }

        /// <summary>
        /// Compared by enum value; the setter raises Changed with the boxed enum.
        /// </summary>
        public SshAuthenticationType AuthenticationType
        {
            get { return authenticationType; }
            set
            {
                if (AuthenticationType != value)
                {
                    authenticationType = value;
                    OnChanged("SSH Authentication Type", value);
                }
            }
        }

        public string HostKey
        {
            get
            {
                if (hostKey == null)
                    return string.Empty;
                return hostKey;
            }
            set
            {
                if (HostKey != value)
                {
                    hostKey = value;
                    OnChanged("SSH Host Key", value);
                }
            }
        }

        /// <summary>
        /// Defaults to false, and HasSettings treats true as a setting.
        /// </summary>
        public bool StrictHostKeyChecking
        {
            get { return strictHostKeyChecking; }
            set
            {
                if (StrictHostKeyChecking != value)
                {
                    strictHostKeyChecking = value;
                    OnChanged("SSH Strict Host Key Checking", value);
                }
            }
        }

        public string GetName()
        {
            return "SshOptions";
        }

        /// <summary>
        /// True as soon as any property differs from its default. Null and empty text both read as
        /// empty, so they count as unset; with every text empty and Port 2222, the Port test alone
        /// makes the result true.
        /// </summary>
        internal bool HasSettings()
        {
            return Host != "" || User != "" || Port != DefaultPort || Password != "" || CipherList != ""
                || PrivateKey != "" || Passphrase != "" || AuthenticationType != SshAuthenticationType.Password
                || HostKey != "" || StrictHostKeyChecking;
        }

        /// <summary>
        /// KeyboardInteractive and PublicKey map to their matching methods; Password and any other
        /// value give Password.
        /// </summary>
        internal SshAuthenticationMethod GetAuthMethod()
        {
            if (AuthenticationType == SshAuthenticationType.KeyboardInteractive)
                return SshAuthenticationMethod.KeyboardInteractive;
            if (AuthenticationType == SshAuthenticationType.PublicKey)
                return SshAuthenticationMethod.PublicKey;
            return SshAuthenticationMethod.Password;
        }

        /// <summary>
        /// The delegate is copied to a local first so that a handler removed between the null check
        /// and the call cannot leave a null to invoke. Handlers receive the display name, such as
        /// SSH Port, and the new value.
        /// </summary>
        private void OnChanged(string name, object value)
        {
            SshOptionsChangedHandler handler = Changed;
            if (handler != null)
                handler(name, value);
        }

        internal void AddChangedHandler(SshOptionsChangedHandler handler)
        {
            Changed += handler;
        }

        internal void RemoveChangedHandler(SshOptionsChangedHandler handler)
        {
            Changed -= handler;
        }
    }
}
