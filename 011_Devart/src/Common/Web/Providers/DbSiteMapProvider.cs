namespace Devart.Common.Web.Providers {
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Configuration.Provider;
    using System.Data;
    using System.Data.Common;
    using System.Web;

    /// <summary>
    /// Site map read from the aspnet_sitemap table: one row per node, the root being the row with a
    /// null parentid. Roles are a comma- or semicolon-separated list. The map is built once, on
    /// first use.
    /// </summary>
    public abstract class DbSiteMapProvider : StaticSiteMapProvider {

        protected string connectionString;
        private string applicationName;
        private SiteMapNode root;
        private readonly object syncRoot = new object();

        /// <summary>
        /// Subclasses supply the connection type; the connection string is set here.
        /// </summary>
        protected abstract DbConnection CreateConnection();

        public string ApplicationName {
            get { return applicationName; }
        }

        public override void Initialize(string name, NameValueCollection config) {
            if (config == null)
                throw new ArgumentNullException("config");
            if (string.IsNullOrEmpty(name))
                name = "DbSiteMapProvider";
            if (string.IsNullOrEmpty(config["description"])) {
                config.Remove("description");
                config.Add("description", "Site map provider");
            }
            // The base reads securityTrimmingEnabled (Mono's leaves it in config).
            base.Initialize(name, config);
            config.Remove("securityTrimmingEnabled");
            connectionString = ProviderConfigHelper.GetConnectionString(config);
            applicationName = ProviderConfigHelper.GetApplicationName(config);
            ProviderConfigHelper.EnsureNoUnrecognizedAttributes(config);
        }

        /// <summary>
        /// Rows are read in id order; a node whose parent is not yet known, or is missing, throws
        /// and leaves no map. The root is set as soon as it is read, since adding a node may look
        /// the map up again.
        /// </summary>
        public override SiteMapNode BuildSiteMap() {
            lock (syncRoot) {
                if (root != null)
                    return root;
                Clear();
                Dictionary<int, SiteMapNode> nodes = new Dictionary<int, SiteMapNode>();
                DbConnection conn = CreateConnection();
                conn.ConnectionString = connectionString;
                conn.Open();
                try {
                    DbCommand cmd = conn.CreateCommand();
                    cmd.CommandText = "SELECT id, parentid, url, title, description, roles FROM aspnet_sitemap WHERE applicationname = :applicationname ORDER BY id";
                    DbParameter p = cmd.CreateParameter();
                    p.DbType = DbType.String;
                    p.ParameterName = "applicationname";
                    p.Value = applicationName;
                    cmd.Parameters.Add(p);
                    using (IDataReader reader = cmd.ExecuteReader()) {
                        while (reader.Read()) {
                            int id = Convert.ToInt32(reader.GetValue(0));
                            string roles = reader.GetValue(5) as string;
                            SiteMapNode node = new SiteMapNode(this, id.ToString(), reader.GetValue(2) as string,
                                reader.GetValue(3) as string, reader.GetValue(4) as string,
                                string.IsNullOrEmpty(roles) ? null : roles.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries),
                                null, null, null);
                            if (reader.IsDBNull(1)) {
                                if (root != null)
                                    throw new ProviderException("The site map has more than one root node.");
                                root = node;
                                AddNode(node, null);
                            }
                            else {
                                SiteMapNode parent;
                                if (!nodes.TryGetValue(Convert.ToInt32(reader.GetValue(1)), out parent))
                                    throw new ProviderException("Invalid parent id of the site map node " + id + ".");
                                AddNode(node, parent);
                            }
                            nodes[id] = node;
                        }
                    }
                }
                catch {
                    Clear();
                    throw;
                }
                finally {
                    conn.Close();
                }
                return root;
            }
        }

        protected override SiteMapNode GetRootNodeCore() {
            return BuildSiteMap();
        }

        /// <summary>
        /// Drops the built map, so the next request reads the table again.
        /// </summary>
        protected override void Clear() {
            lock (syncRoot) {
                root = null;
                base.Clear();
            }
        }
    }
}
