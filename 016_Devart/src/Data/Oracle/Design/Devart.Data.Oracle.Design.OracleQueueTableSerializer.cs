/*
 * Reference serializer for OracleQueueTable whose Initialize adds a child serializer for its
 * Connection property, found with DesignerUtils.FlagsProperties.
 */
using System;
using System.ComponentModel.Design.Serialization;
using Devart.Common.Design;

namespace Devart.Data.Oracle.Design
{
	public class OracleQueueTableSerializer : ReferenceSerializer
	{
		protected override Type GetSerializedType()
		{
			return typeof(OracleQueueTable);
		}

		protected override void Initialize()
		{
			serializers.Add(new ChildSerializer(GetSerializedType().GetProperty("Connection", DesignerUtils.FlagsProperties)));
		}
	}
}
