/*
 * A declarative code-access-security attribute: when the runtime evaluates it, CreatePermission
 * turns the attribute into an OracleAccessPermission built from the attribute itself.
 */
using System.Security.Permissions;
using System;
using System.Security;

namespace Devart.Data.Oracle
{
    /// <summary>
    /// May be applied several times to the same target, and derived types do not inherit it.
    /// </summary>
    [Serializable]
    [AttributeUsage(AttributeTargets.Struct | AttributeTargets.Class | AttributeTargets.Constructor | AttributeTargets.Assembly | AttributeTargets.Method, AllowMultiple = true, Inherited = false)]
    internal sealed class OracleAccessPermissionAttribute : CodeAccessSecurityAttribute
    {
        /// <summary>
        /// Defaults to false until UnrestrictedAccess is set.
        /// </summary>
        private bool unrestrictedAccess;

        public OracleAccessPermissionAttribute(SecurityAction action) : base(action)
        {
        }

		/// <summary>
		/// The attribute instance itself is handed to the permission's constructor.
		/// </summary>
		public override IPermission CreatePermission()
		{
			return new OracleAccessPermission(this);
		}

        public bool UnrestrictedAccess
        {
            get { return this.unrestrictedAccess; }
            set { this.unrestrictedAccess = value; }
        }
    }
}
