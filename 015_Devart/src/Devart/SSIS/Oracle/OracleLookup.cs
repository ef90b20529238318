/*
 * Specializes the shared lookup component as an SSIS transform that reads from Oracle, supplying
 * its connection helper, a default batch size and Oracle-style bind parameter names.
 */
using System;

using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using System.Data;
using Devart.SSIS.Common;

namespace Devart.SSIS.Oracle
{
	[DtsPipelineComponent(DisplayName = OracleLookup.DisplayName, Description = OracleLookup.Description, IconResource = OracleLookup.IconResourcePath, ComponentType = ComponentType.Transform, UITypeName = OracleLookup.UITypeName, CurrentVersion = 0)]
	public class OracleLookup : LookupComponent
	{
		#region Constants
		internal const string DisplayName = "Devart Oracle Lookup";
		internal const string Description = "Joins additional columns to the data flow by looking up values in a object of the Oracle.";
		internal const string IconResourcePath = "Devart.SSIS.Oracle.Images.Lookup.ico";
		internal const string UITypeName = "Devart.SSIS.Common.Design.LookupComponentUI, Devart.SSIS.Oracle.150, Version=1.0.0.0, Culture=Neutral, PublicKeyToken=null";
		#endregion

		#region Properties
		internal override ComponentBase Helper
		{
			get { return ConnectionManagerOptions.ConnectionHelper; }
		}

		protected override int DefaultBatchSize
		{
			get { return 5000; }
		} 
		#endregion

		/// <summary>
		/// The base call returns the bare name and this override adds Oracle's colon bind prefix
		/// for the command text, so "param0" becomes ":param0".
		/// </summary>
		protected override string AddParameter(IDbCommand cmd, DataType type, object value)
		{
			string paramName = base.AddParameter(cmd, type, value);
			return ":" + paramName;
		}

		/// <summary>
		/// Names follow the current parameter count: with two parameters already on the command,
		/// the next name is "param2".
		/// </summary>
		protected override string GetNewParameterName(IDbCommand cmd)
		{
			return string.Format("param{0}", cmd.Parameters.Count);
		}
	}
}
