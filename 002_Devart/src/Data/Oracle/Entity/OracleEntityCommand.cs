/*
 * Runs entity commands against Oracle through a wrapped command, using the server-version context
 * given at construction. When reading, it may route to OracleMetadataQueryBuilder, or turn a
 * stored procedure's return value into a one-row reader. Results are wrapped in a mapped reader
 * chosen by a provider-wide setting. Scalar, non-query and reader execution rename long or managed
 * parameters around the base call, restore the names, then let OracleParameterBuilder attach
 * values back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;
using Devart.Common;
using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity
{
	internal class OracleEntityCommand : EntityCommand, ICloneable
	{
		#region Fields

		private OracleServerVersionBase context;

		#endregion Fields

		#region Constructors

		/// <summary>
		/// Clone passes the context and ResultSink on to the new command.
		/// </summary>
		public OracleEntityCommand(DbCommandBase __paramCommand, CommandDefinition __paramSchema, List<ColumnMapping> __paramPaths, OracleServerVersionBase __paramContext, CommandOptions __paramOptions)
			: base(__paramCommand, __paramSchema, __paramPaths)
		{
			SetContext(__paramContext);
			ResultSink = __paramOptions;
		}

		#endregion Constructors

		#region Methods

		protected override MappedDataReaderBase ExecuteReaderCore(System.Data.CommandBehavior __paramBehavior)
		{
			System.Data.Common.DbDataReader __dataReader = null;

			// With advanced metadata on, CountRecords on the command text picks the route: a
			// positive count goes to ExecuteByKind, zero or less falls through to the wrapped
			// command.
			if (OracleMetadataQueryBuilder.UseAdvancedMetadata())
			{
				int __paramAge = MetadataCatalog.CountRecords(CommandText);
				if (__paramAge > 0)
				{
					OracleMetadataQueryBuilder __ndrr = new OracleMetadataQueryBuilder(this, Context());
					__dataReader = __ndrr.ExecuteByKind(__paramAge);
				}
			}
			// Values are applied after the metadata route has run and before the wrapped command
			// executes.
			if (WrappedCommand.Parameters.Count > 0)
				ApplyParameterValues();
			if (__dataReader == null)
			{
				__dataReader = WrappedCommand.ExecuteReader(System.Data.CommandBehavior.Default);
				// The opened reader is disposed and replaced by a one-row reader over the return
				// value.
				if (HasScalarReturnValue())
				{
					__dataReader.Dispose();
					__dataReader = CreateReturnValueReader();
				}
			}

			// Both reader types get the command's TypeUsages.
			if (OracleEntityProviderServices.HandleNullStringsAsEmptyStrings)
				return new NullAwareDataReader(__dataReader, this.TypeUsages);
			else
				return new OracleMappedDataReader(__dataReader, this.TypeUsages);
		}

		protected override System.Data.Common.DbDataReader ExecuteDbDataReader(System.Data.CommandBehavior __paramBehavior)
		{
			// The names are restored before values are attached back, so callers afterwards see
			// the original names.
			Dictionary<string, string> __originParamNames = ShortenParameterNames();

			System.Data.Common.DbDataReader __dataReader = base.ExecuteDbDataReader(__paramBehavior);

			RestoreParameterNames(__originParamNames);
			AttachParameterValues();

			return __dataReader;
		}

		public OracleMappedDataReader ExecuteTypedReader()
		{
			return (OracleMappedDataReader)(object)ExecuteDbDataReader(System.Data.CommandBehavior.Default);
		}

		private bool HasScalarReturnValue()
		{
			// Only stored procedures qualify, and the first decisive parameter wins: [ReturnValue,
			// Cursor] gives true, [Cursor, ReturnValue] gives false, and no ReturnValue gives
			// false.
			if (CommandType == System.Data.CommandType.StoredProcedure)
				foreach (OracleParameter _Param in WrappedCommand.Parameters)
				{
					if (_Param.OracleDbType == OracleDbType.Cursor)
						return false;
					if (_Param.Direction == System.Data.ParameterDirection.ReturnValue)
						return true;
				}
			return false;
		}

		private System.Data.Common.DbDataReader CreateReturnValueReader()
		{
			OracleParameter _ReturnParam = null;
			foreach (OracleParameter _Param in WrappedCommand.Parameters)
			{
				if (_Param.Direction == System.Data.ParameterDirection.ReturnValue)
				{
					_ReturnParam = _Param;
					break;
				}
			}
			if (_ReturnParam == null)
				throw new InvalidOperationException("ReturnValue not found.");
			// One unnamed column, typed from the parameter's OracleDbType, and one row that is
			// added empty and then filled with the parameter's value.
			System.Data.DataTable __dataTable = new System.Data.DataTable();
			__dataTable.Columns.Add().DataType = OracleUtils.OracleDbTypeToType(_ReturnParam.OracleDbType);
			System.Data.DataRow __row = __dataTable.Rows.Add(new object[] { });
			__row.BeginEdit();
			__row[0] = _ReturnParam.Value;
			__row.EndEdit();
			return new System.Data.DataTableReader(__dataTable);
		}

		public override object ExecuteScalar()
		{
			// Unlike ExecuteDbDataReader, values are applied here before names are shortened.
			if (WrappedCommand.Parameters.Count > 0)
				ApplyParameterValues();
			Dictionary<string, string> __originParamNames = ShortenParameterNames();

			object __ret = base.ExecuteScalar();

			RestoreParameterNames(__originParamNames);
			AttachParameterValues();
			return __ret;
		}

		public override int ExecuteNonQuery()
		{
			if (WrappedCommand.Parameters.Count > 0)
				ApplyParameterValues();
			Dictionary<string, string> __originParamNames = ShortenParameterNames();

			int __ret = base.ExecuteNonQuery();

			RestoreParameterNames(__originParamNames);
			AttachParameterValues();
			return __ret;
		}

		private Dictionary<string, string> ShortenParameterNames()
		{
			Dictionary<string, string> __ret = null;
			foreach (DbParameter _Param in Parameters)
			{
				OracleTypedParameter __ogp = _Param as OracleTypedParameter;

				// A managed OracleTypedParameter is renamed to its full name in double quotes, at
				// any length; any other parameter is renamed only past 30 characters. A
				// 35-character name keeps its first 30.
				if (_Param.ParameterName.Length > 30 || (__ogp != null && __ogp.IsManaged()))
				{
					string __originName;
					if (__ogp != null && __ogp.IsManaged())
						__originName = "\"" + _Param.ParameterName + "\"";
					else
						__originName = _Param.ParameterName.Substring(0, 30);
					if (__ret == null)
						__ret = new Dictionary<string, string>();
					// The map goes from new name to original; two long names sharing their first
					// 30 characters collide and Add throws ArgumentException. The map stays null
					// if nothing was renamed.
					__ret.Add(__originName, _Param.ParameterName);
					_Param.ParameterName = __originName;
				}
			}

			return __ret;
		}

		private void RestoreParameterNames(Dictionary<string, string> __paramData)
		{
			// Finds each parameter by its shortened name, puts the original back and clears the
			// map; null or empty input does nothing.
			if (__paramData != null && __paramData.Count > 0)
			{
				foreach (string __key in __paramData.Keys)
				{
					string __paramValue = __paramData[__key];
					Parameters[__key].ParameterName = __paramValue;
				}
				__paramData.Clear();
			}
		}

		private void ApplyParameterValues()
		{
			if (WrappedCommand.Parameters.Count > 0)
				OracleParameterBuilder.Instance.ApplyParameters(WrappedCommand.Parameters.Cast<System.Data.Common.DbParameter>(), Context());
		}

		private void AttachParameterValues()
		{
			if (WrappedCommand.Parameters.Count > 0)
				OracleParameterBuilder.Instance.AttachParameters(WrappedCommand.Parameters.Cast<System.Data.Common.DbParameter>(), Context());
		}

		public override object Clone()
		{
			if (!(WrappedCommand is System.ICloneable))
				throw new InvalidOperationException("Clonable command waiting.");
			System.ICloneable __clonableCmd = WrappedCommand as System.ICloneable;
			DbCommandBase __clonedCmd = (DbCommandBase)__clonableCmd.Clone();
			// The cloned parameter list is rebuilt from clones of this command's Parameters; each
			// must be an OracleTypedParameter or the loop's cast throws.
			if (__clonedCmd is OracleCommand)
			{
				OracleCommand __ocmd = (OracleCommand)__clonedCmd;
				__ocmd.Cached = OracleEntityProviderServices.CachedCommands;
				__ocmd.Parameters.Clear();
				foreach (OracleTypedParameter _Param in Parameters)
					__ocmd.Parameters.Add(_Param.Clone());
			}
			return new OracleEntityCommand(__clonedCmd, Entry, TypeUsages, Context(), ResultSink);
		}

		#endregion Methods

		#region ICloneable

		object ICloneable.Clone()
		{
			return Clone();
		}

		#endregion ICloneable

		#region Override

		/// <summary>
		/// Parameters made here are OracleTypedParameter, the type ShortenParameterNames tests and
		/// Clone's loop expects.
		/// </summary>
		protected override DbParameter CreateDbParameter()
		{
			return new OracleTypedParameter();
		}

		protected override MappingProvider CreateRewriter()
		{
			return new OracleCommandRewriter();
		}

		public override ProviderVersionBase GetSettings()
		{
			return Context();
		}

		#endregion Override

		#region Properties

		internal OracleServerVersionBase Context()
		{
			return context;
		}

		/// <summary>
		/// Called only from the constructor.
		/// </summary>
		private void SetContext(OracleServerVersionBase __paramValue)
		{
			context = __paramValue;
		}

		#endregion Properties
	}
}
