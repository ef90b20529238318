/*
 * Holds the outcome of a licence check as a License: the key, the owner name, a flag, the result
 * code and the product id. It also stores the description LicenseValidator gives for that code
 * when the object is built.
 */
using System.ComponentModel;


#pragma warning disable 0219

namespace Devart.Common
{
    internal class ProductLicense : System.ComponentModel.License
    {
        /// <summary>
        /// An empty key is stored as null, so LicenseKey never returns "". The description is
        /// fetched once from the shared validator.
        /// </summary>
        public ProductLicense(string key, string appName, bool trial, int licenseInfo, string providerId) {
            if (key == "")
            {
                this.licenseKey = null;
            }
            else
            {
                this.licenseKey = key;
            }

            this.appName = appName;
            this.trial = trial;
            this.Mode = licenseInfo;
            this.Product = providerId;

            licenseCheckDescription = LicenseValidator.GetInstance().GetLicenseCheckDescription(licenseInfo, providerId);
        }

        /// <summary>
        /// Holds no resources, so there is nothing to release.
        /// </summary>
        public override void Dispose()
        {
        }

        public override string LicenseKey
        {
            get
            {
                return this.licenseKey;
            }
        }

        public string GetOwner()
        {
            return appName;
        }

        public string GetComputedKey()
        {
            return licenseCheckDescription;
        }

        /// <summary>
        /// Returns the trial argument given to the constructor.
        /// </summary>
        public bool IsDesignTime
        {
            get
            {
                return trial;
            }
        }

        internal int Mode;
        internal string Product;
        private string licenseKey;
        private string appName;
        private string licenseCheckDescription;
        private bool trial;
    }
}
