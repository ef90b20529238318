/*
 * Reference serializer for OracleAlerter whose Initialize adds a child serializer for the
 * Connection property, found by name with DesignerUtils.FlagsProperties.
 */
using System;
using System.ComponentModel.Design.Serialization;
using Devart.Common.Design;

namespace Devart.Data.Oracle.Design
{
	public class OracleAlerterSerializer : ReferenceSerializer
	{
		protected override Type GetSerializedType()
		{
			return typeof(OracleAlerter);
		}

		protected override void Initialize()
		{
			serializers.Add(new ChildSerializer(GetSerializedType().GetProperty("Connection", DesignerUtils.FlagsProperties)));
		}
	}
}
