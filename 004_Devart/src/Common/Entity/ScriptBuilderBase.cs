using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using System.Data.Entity.Core.Metadata.Edm;
using System.Linq;
using System.Text;


namespace Devart.Common.Entity
{
	/// <summary>
	///		Represents a abstract class to generate the schema in the underlying data source of the
	///		System.Data.Entity.Core.Common.DbProviderServices.DbCreateDatabase(System.Data.Common.DbConnection,System.Nullable{System.Int32},System.Data.Entity.Core.Metadata.Edm.StoreItemCollection)
	///		operation of the System.Data.Entity.Common.DbProviderServices class.
	/// </summary>
	internal abstract class ScriptBuilderBase
	{
		#region constructors
		/// <summary>
		///		Initializes a new instance of the class.
		/// </summary>
		/// <param name="version">Entity Framework provider version.</param>
		public ScriptBuilderBase(ProviderManifestBase version)
		{
			provider = version;
		}
		#endregion constructors

		#region protected
		/// <summary>
		/// Entity Framework provider version.
		/// </summary>
		protected ProviderManifestBase provider;

		/// <summary>
		/// Gets a product name.
		/// </summary>
		protected abstract string ProductName { get; }

		/// <summary>
		/// Gets a product version.
		/// </summary>
		protected abstract string ProductVersion { get; }

		#endregion

		#region Methods
		/// <summary>
		/// Divisor of a DDL statement
		/// </summary>
		internal virtual string StatementSeparator
		{
			get { return ";\r\n"; }
		}

		/// <summary>
		/// Divisor of a chunk of many DDL statements.
		/// </summary>
		internal virtual string BatchSeparator
		{
			get { return ";\r\n\r\n"; }
		}

		List<ScriptBatch> _commands = new List<ScriptBatch>();

		/// <summary>
		/// Adds DDL command to a comman set to execute.
		/// </summary>
		/// <param name="command"></param>
		public void AddStatement(ScriptBatch command)
		{
			_commands.Add(command);
		}

		/// <summary>
		/// Generates an SQL script to create a database schema along with storage information.
		/// </summary>
		public string Script
		{
			get
			{
				// Batches are joined with the batch separator, so the last batch gets no separator
				// from the join.
				string script = string.Join(BatchSeparator, _commands.Select(c => c.Text).ToArray());

				// With two or more batches a statement separator is always appended. With one
				// batch it depends on AppendFinalSeparator, and with none the script is empty. For
				// example, batches "A" and "B" give "A;\r\n\r\nB;\r\n".
				if ((_commands.Count > 1) || (_commands.Count == 1 && AppendFinalSeparator))
				{
					script += StatementSeparator;
				}

				return script;
			}
		}

		/// <summary>
		/// Determines whether last command in a set of commands to execute will be divided by a divisor.
		/// </summary>
		/// <remarks>Most significant with a single command to generate.</remarks>
		protected virtual bool AppendFinalSeparator
		{
			get { return true; }
		}

		/// <summary>
		/// Gets list of commands to create a schema.
		/// </summary>
		public ReadOnlyCollection<ScriptBatch> Statements
		{
			get { return _commands.AsReadOnly(); }
		}

		/// <summary>
		/// Executes a database creation.
		/// </summary>
		/// <param name="connection">Opened database connection.</param>
		/// <param name="commandTimeout">Timeout of execution.</param>
		public void Execute(DbConnection connection, int? commandTimeout)
		{
			// Returns before touching the connection when there is nothing to run, so the
			// connection is never opened.
			if(_commands.Count == 0)
			{
				return;
			}

			// This is set only when this method opened the connection, so a connection the caller
			// opened stays open afterwards.
			bool isClosed = false;
			if (connection.State != ConnectionState.Open)
			{
				connection.Open();
				isClosed = true;
			}
			try
			{
				// Batches run one at a time, in the order they were added. Nothing wraps them in a
				// transaction, so an error leaves earlier batches applied.
				foreach (ScriptBatch command in _commands)
				{
					ExecuteCommand(connection, commandTimeout, command);
				}
			}
			finally
			{
				if (isClosed)
				{
					connection.Close();
				}
			}
		}

		private void ExecuteCommand(DbConnection connection, int? commandTimeout, ScriptBatch command)
		{
			// The command object is not disposed here.
			var cmd = connection.CreateCommand();
			if(commandTimeout.HasValue)
			{
				cmd.CommandTimeout = commandTimeout.Value;
			}
			cmd.CommandText = command.Text;
			try
			{
				cmd.ExecuteNonQuery();
			}
			catch (Exception e)
			{
				// Subclasses can skip expected failures; any other error stops the run and is
				// rethrown with its stack trace kept.
				if (!ShouldIgnoreError(command, e))
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Checks whether executed command raises error that can be ignored.
		/// </summary>
		/// <param name="command"></param>
		/// <param name="e"></param>
		/// <returns>True, if command execution error can be ignored. False otherwise.</returns>
		protected virtual bool ShouldIgnoreError(ScriptBatch command, Exception e)
		{
			return false;
		}

		protected string DatabaseVersion
		{
			get
			{
				return provider.VersionString;
			}
		}

		/// <summary>
		///		Gets the header of the Sql-script to create the schema in the underlying storage store
		///		System.Data.Entity.Core.Metadata.Edm.StoreItemCollection.
		/// </summary>
		/// <returns>
		///		Header of the Sql-script to create the schema in the underlying storage store
		///		System.Data.Entity.Core.Metadata.Edm.StoreItemCollection.
		/// </returns>
		public string GetHeader()
		{
			// Uses the product version of the subclass; BuildHeader accepts any version string.
			return BuildHeader(ProductVersion);
		}

		/// <summary>
		///		Gets the header of the Sql-script to create the schema in the underlying storage store
		///		System.Data.Entity.Core.Metadata.Edm.StoreItemCollection.
		/// </summary>
		/// <returns>
		///		Header of the Sql-script to create the schema in the underlying storage store
		///		System.Data.Entity.Core.Metadata.Edm.StoreItemCollection.
		/// </returns>
		public string BuildHeader(string productVersion)
		{
			StringBuilder builder = new StringBuilder();

			// Header.
			builder.Append("-- Script was generated by Devart dotConnect for ");
			builder.Append(ProductName);
			builder.Append(", Version ");
			builder.Append(productVersion);
			builder.AppendLine();

			builder.Append("-- Product home page: http://www.product-home.example/dotconnect/");
			builder.AppendLine(ProductName.ToLowerInvariant());
			// This line is left out when VersionString is empty, which happens for major versions
			// at or above SupportedMajorVersion.
			if (!string.IsNullOrEmpty(DatabaseVersion))
			{
				builder.Append("-- Database version: ");
				builder.Append(ProductName);
				builder.Append(" ");
				builder.AppendLine(DatabaseVersion);
			}
			builder.Append("-- Script date ");
			// Uses local time and the current culture, so two runs of the script never give the
			// same header.
			builder.AppendLine(DateTime.Now.ToString());

			builder.AppendLine();

			return builder.ToString();
		}
		#endregion Methods
	}
}
