using System;
using Devart.Common.Design;

namespace Devart.Data.Design
{
	/// <summary>
	/// What a designer hands the database tools bridge (DatabaseTools) with a command or script:
	/// the provider's tools helper and the designer's services.
	/// </summary>
	internal class DataAccessAdapter
	{
		private readonly DbToolsProviderHelper dbToolsProvider;
		private readonly IServiceProvider designParamsProvider;

		public DataAccessAdapter(DbToolsProviderHelper dbToolsProvider, IServiceProvider designParamsProvider)
		{
			if (dbToolsProvider == null)
				throw new ArgumentNullException("dbToolsProvider");
			this.dbToolsProvider = dbToolsProvider;
			this.designParamsProvider = designParamsProvider;
		}

		public DbToolsProviderHelper DbToolsProvider
		{
			get { return dbToolsProvider; }
		}

		/// <summary>The designer (or editor) whose services the tools are reached through.</summary>
		public IServiceProvider DesignParamsProvider
		{
			get { return designParamsProvider; }
		}
	}
}
