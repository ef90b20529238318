/*
 * Tells the shared data adapter serializer that the component it writes is an OracleDataAdapter;
 * all serialization logic stays in DbDataAdapterSerializer.
 */
using System;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Resources;
using System.CodeDom;
using Devart.Common;
using Devart.Common.Design;
using System.Data.Common;

namespace Devart.Data.Oracle.Design
{
  public class OracleDataAdapterSerializer : DbDataAdapterSerializer
  {
    protected override System.Type GetSerializedType()
    {
      return typeof(OracleDataAdapter);
    }
  }
}
