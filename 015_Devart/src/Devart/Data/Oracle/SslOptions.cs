/*
 * Holds the SSL certificate, key, server certificate name and wallet path for a connection and
 * reports each change to subscribers. It follows the same pattern as SshOptions: text getters turn
 * null into an empty string, setters raise Changed only when the value read through the getter
 * differs, and SslOptionsConverter rebuilds an instance from the four-argument constructor.
 */
using System.ComponentModel;

namespace Devart.Data.Oracle
{
    [TypeConverter(typeof(SslOptionsConverter))]
    internal sealed class SslOptions
    {
        private string cert;
        private string key;
        private string serverCertDN;
        private string walletPath;

        private event SslOptionsChangedHandler Changed;

        public SslOptions()
        {
        }

        /// <summary>
        /// Assigns the fields directly, so no Changed event fires; SslOptionsConverter looks up
        /// this exact four-string signature.
        /// </summary>
        public SslOptions(string cert, string key, string serverCertDN, string walletPath)
        {
            this.cert = cert;
            this.key = key;
            this.serverCertDN = serverCertDN;
            this.walletPath = walletPath;
        }

        /// <summary>
        /// As with SshOptions, assigning an empty string to an unset field raises nothing, while
        /// assigning null always raises Changed since the getter never returns null.
        /// </summary>
        public string Cert
        {
            get
            {
                if (cert == null)
                    return string.Empty;
                return cert;
            }
            set
            {
                if (Cert != value)
                {
                    cert = value;
                    OnChanged("SSL Cert", value);
                }
            }
        }

        public string Key
        {
            get
            {
                if (key == null)
                    return string.Empty;
                return key;
            }
            set
            {
                if (Key != value)
                {
                    key = value;
                    OnChanged("SSL Key", value);
                }
            }
        }

        public string ServerCertDN
        {
            get
            {
                if (serverCertDN == null)
                    return string.Empty;
                return serverCertDN;
            }
            set
            {
                if (ServerCertDN != value)
                {
                    serverCertDN = value;
                    OnChanged("SSL ServerCertDN", value);
                }
            }
        }

        public string WalletPath
        {
            get
            {
                if (walletPath == null)
                    return string.Empty;
                return walletPath;
            }
            set
            {
                if (WalletPath != value)
                {
                    walletPath = value;
                    OnChanged("SSL WalletPath", value);
                }
            }
        }

        public string GetName()
        {
            return "SslOptions";
        }

        /// <summary>
        /// Null and empty fields both read as empty, so this is true only when at least one of the
        /// four has text.
        /// </summary>
        internal bool HasSettings()
        {
            return Cert != "" || Key != "" || ServerCertDN != "" || WalletPath != "";
        }

        /// <summary>
        /// Copying the delegate first keeps a concurrent unsubscribe from leaving a null to invoke.
        /// </summary>
        private void OnChanged(string name, object value)
        {
            SslOptionsChangedHandler handler = Changed;
            if (handler != null)
                handler(name, value);
        }

        internal void AddChangedHandler(SslOptionsChangedHandler handler)
        {
            Changed += handler;
        }

        internal void RemoveChangedHandler(SslOptionsChangedHandler handler)
        {
            Changed -= handler;
        }
    }
}
