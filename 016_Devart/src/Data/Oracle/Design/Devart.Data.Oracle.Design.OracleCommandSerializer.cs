/*
 * Reuses the general command serializer, supplying only OracleCommand as the type it serializes.
 */
using System;
using System.ComponentModel.Design.Serialization;
using Devart.Common.Design;

namespace Devart.Data.Oracle.Design
{
	public class OracleCommandSerializer : DbCommandSerializer
	{
		protected override Type GetSerializedType()
		{
			return typeof(OracleCommand);
		}
	}
}
