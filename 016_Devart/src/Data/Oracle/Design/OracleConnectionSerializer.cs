using System;
using System.ComponentModel.Design.Serialization;
using System.Data.Common;
using Devart.Common.Design;

namespace Devart.Data.Oracle.Design
{
	/// <summary>
	/// Serializes OracleConnection components; the base class does the work and takes only the type
	/// from here.
	/// </summary>
	public class OracleConnectionSerializer : DbConnectionSerializer
	{
		#region Private methods
		/// <summary>
		/// Retrieves the type of the serialized member.
		/// </summary>
		/// <returns>A Type that represents the type of the member.</returns>
		protected override Type GetSerializedType()
		{
			return typeof(OracleConnection);
		}
		#endregion
	}
}
