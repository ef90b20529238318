/*
 * Serializes OracleQueueAdmin through ReferenceSerializer, adding a child serializer for its
 * declared public Connection property.
 */
using System;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;
using Devart.Common.Design;

namespace Devart.Data.Oracle.Design
{
  public class OracleQueueAdminSerializer : ReferenceSerializer
  {
    protected override Type GetSerializedType()
    {
      return typeof(OracleQueueAdmin);
    }

    protected override void Initialize()
    {
      // DeclaredOnly means only a Connection declared on OracleQueueAdmin itself is found;
      // otherwise GetProperty returns null.
      this.serializers.Add(new ChildSerializer(typeof(OracleQueueAdmin).GetProperty(
        "Connection", System.Reflection.BindingFlags.DeclaredOnly | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public)));
    }
  }
}  
