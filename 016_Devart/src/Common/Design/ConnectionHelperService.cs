using System;
using System.Collections;
using System.Data.Common;

namespace Devart.Common.Design
{
	/// <summary>
	/// What the designers ask of a provider about connections: a new connection and connection
	/// string builder, the editor dialog, the connections the IDE already knows.
	/// </summary>
	public abstract class ConnectionHelperService
	{
		protected IServiceProvider serviceProvider;
		protected IIdeProject ideProject;

		protected ConnectionHelperService(IServiceProvider serviceProvider, IIdeProject ideProject)
		{
			this.serviceProvider = serviceProvider;
			this.ideProject = ideProject;
		}

		public IIdeProject IdeProject
		{
			get { return ideProject; }
		}

		public abstract DbConnection CreateConnection();
		public abstract ConnectionEditorForm CreateEditorForm(object connection);
		public abstract Guid ProviderGuid { get; }
		public abstract bool SupportsDbTools { get; }
		public abstract string ProviderName { get; }
		public abstract string GetConnectionName(DbConnection connection);
		/// <summary>Adds the connections the IDE's database tools hold to connectionsList.</summary>
		public abstract void LoadConnections(ArrayList connectionsList);
		public abstract DbConnectionStringBuilder CreateConnectionStringBuilder();
		/// <summary>The connection string with its passwords blanked, to be shown.</summary>
		public abstract string MaskSecrets(string connectionString);
	}
}
