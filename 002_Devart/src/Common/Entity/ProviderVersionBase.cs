/*
 * Holds a provider version and derives two texts from it: a display name, built lazily on the
 * first read of Name, and a plain version string. Subclasses supply Initialize, FormatVersion and
 * the provider name, and ResolveName calls Initialize before using them.
 */
namespace Devart.Common.Entity
{
    using System;

    internal abstract class ProviderVersionBase
    {
        private string name;

        private Version version;

        internal const int MaxSupportedMajor = 0x3e7;

        protected ProviderVersionBase(Version version)
        {
            ArgumentValidator.ThrowIfNull(version, "version");
            this.Version = version;
        }

        protected abstract void Initialize(Version version);

        private string ResolveName(Version version)
        {
            this.Initialize(version);
            // When the workaround registry asks to hide the version, the bare provider name is
            // used instead of the formatted version.
            if (ComponentRegistry.Workarounds.HideVersion())
            {
                return this.GetProviderName;
            }
            return this.FormatVersion(version);
        }

        protected abstract string FormatVersion(Version version);

        protected abstract string GetProviderName { get; }

        public Version Version
        {
            get
            {
                return this.version;
            }
            private set
            {
                this.version = value;
            }
        }

        public string Name
        {
            get
            {
                // The name is cached after the first read, so Initialize runs then rather than in
                // the constructor.
                if (this.name == null)
                {
                    this.name = this.ResolveName(this.Version);
                }
                return this.name;
            }
        }

        public string VersionText
        {
            get
            {
                // 0x3e7 is 999, the same bound as MaxSupportedMajor. Version 5.1 gives "5.1",
                // while a major version of 999 or higher gives an empty string.
                if (this.Version.Major < 0x3e7)
                {
                    return this.Version.ToString();
                }
                return string.Empty;
            }
        }

        protected static NotSupportedException CreateNotSupported(string versions)
        {
            return new NotSupportedException("ADO.NET Entity Framework is supported for " + versions + ".");
        }
    }

}
