/*
 * Gives CodeMigratorBase its Oracle rules: the target namespace, a map from source type names to
 * replacement types, and a map of member names. Several sources can share one target, e.g.
 * OracleClob and OracleBlob both become OracleLob. The tables are filled once, from the base
 * constructor, so the direction passed in selects only which regex passes run.
 */
using System;

using Devart.Common.Wizards;

namespace Devart.Data.Oracle.Wizards
{
	internal class OracleMigrationRules : CodeMigratorBase
	{
		/// <summary>
		/// Registration happens in the base constructor, so nothing needs to run here.
		/// </summary>
		public OracleMigrationRules(MigrationProvider direction) : base(direction)
		{
		}

		protected override string GetTargetNamespace()
		{
			return "Devart.Data.Oracle";
		}

		protected override void RegisterClassNames()
		{
			// Keys are matched by exact case, and a duplicate key would make construction throw.
			classNameMap.Add("OraCommand", "OracleCommand");
			classNameMap.Add("OraCommandBuilder", "OracleCommandBuilder");
			classNameMap.Add("OraConnection", "OracleConnection");
			classNameMap.Add("OraConnectionErrorEventArgs", "OracleConnectionErrorEventArgs");
			classNameMap.Add("OraConnectionErrorEventHandler", "OracleConnectionErrorEventHandler");
			classNameMap.Add("OraDataAdapter", "OracleDataAdapter");
			classNameMap.Add("OraDataReader", "OracleDataReader");
			classNameMap.Add("OraDbType", "OracleDbType");
			classNameMap.Add("OraException", "OracleException");
			classNameMap.Add("OraInfoMessageEventArgs", "OracleInfoMessageEventArgs");
			classNameMap.Add("OraInfoMessageEventHandler", "OracleInfoMessageEventHandler");
			classNameMap.Add("OraLoader", "OracleLoader");
			classNameMap.Add("OraLoaderColumn", "OracleLoaderColumn");
			classNameMap.Add("OraLoaderColumnCollection", "OracleLoaderColumnCollection");
			classNameMap.Add("OraLoaderErrorEventArgs", "OracleLoaderErrorEventArgs");
			classNameMap.Add("OraLoaderErrorEventHandler", "OracleLoaderErrorEventHandler");
			classNameMap.Add("OraMonitor", "OracleMonitor");
			classNameMap.Add("OraMonitorEventArgs", "DbMonitorActionEventArgs");
			classNameMap.Add("OraMonitorEventHandler", "DbMonitorActionEventHandler");
			classNameMap.Add("OraMonitorEventType", "DbMonitorEventType");
			classNameMap.Add("OraPackage", "OraclePackage");
			classNameMap.Add("OraParameter", "OracleParameter");
			classNameMap.Add("OraParameterCollection", "OracleParameterCollection");
			classNameMap.Add("OraRowUpdatedEventArgs", "OracleRowUpdatedEventArgs");
			classNameMap.Add("OraRowUpdatedEventHandler", "OracleRowUpdatedEventHandler");
			classNameMap.Add("OraRowUpdatingEventArgs", "OracleRowUpdatingEventArgs");
			classNameMap.Add("OraRowUpdatingEventHandler", "OracleRowUpdatingEventHandler");
			classNameMap.Add("OraScript", "OracleScript");
			classNameMap.Add("OraTransaction", "OracleTransaction");
			classNameMap.Add("OracleDecimal", "OracleNumber");
			classNameMap.Add("OracleClob", "OracleLob");
			classNameMap.Add("OracleBlob", "OracleLob");
			classNameMap.Add("OracleError", "OracleException");
			classNameMap.Add("OracleType", "OracleDbType");
		}

		protected override void RegisterTypeNames()
		{
			// Any member with one of these names is renamed after any matched type, e.g.
			// OracleType.Int32 becomes OracleDbType.Integer and OracleType.Timestamp becomes
			// OracleDbType.TimeStamp.
			dataTypeMap.Add("DateTime", "Date");
			dataTypeMap.Add("Decimal", "Number");
			dataTypeMap.Add("Float", "Double");
			dataTypeMap.Add("Byte", "Integer");
			dataTypeMap.Add("Int16", "Integer");
			dataTypeMap.Add("Int32", "Integer");
			dataTypeMap.Add("Int64", "Number");
			dataTypeMap.Add("IntervalDayToSecond", "IntervalDS");
			dataTypeMap.Add("IntervalYearToMonth", "IntervalYM");
			dataTypeMap.Add("LongVarChar", "Long");
			dataTypeMap.Add("NVarchar2", "NVarChar");
			dataTypeMap.Add("RefCursor", "Cursor");
			dataTypeMap.Add("SByte", "Integer");
			dataTypeMap.Add("Single", "Double");
			dataTypeMap.Add("Timestamp", "TimeStamp");
			dataTypeMap.Add("TimestampLocal", "TimeStampLTZ");
			dataTypeMap.Add("TimestampWithTZ", "TimeStampTZ");
			dataTypeMap.Add("UInt16", "Integer");
			dataTypeMap.Add("UInt32", "Integer");
			dataTypeMap.Add("Varchar2", "VarChar");
		}
	}
}
