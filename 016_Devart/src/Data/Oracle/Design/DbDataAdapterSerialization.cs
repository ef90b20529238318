/*
 * Sets up design-time code serialization for the Oracle data set and data table components. Each
 * serializer overrides GetSerializedType to name the concrete type it handles, and the data set
 * serializer also names its table type. The table serializer fills the inherited serializers list
 * in Initialize: Owner is registered through a ParentSerializer, and the four commands and
 * Connection through ChildSerializers.
 */
using System;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Reflection;
using System.Resources;
using System.CodeDom;
using Devart.Common;
using Devart.Common.Design;
using System.Data.Common;

namespace Devart.Data.Oracle.Design
{
  public class OracleDataSetSerializer : DbDataSetSerializer
  {
    protected override Type GetSerializedType()
    {
      return typeof(OracleDataSet);
    }

    protected override Type GetDataTableSerializedType()
    {
      return typeof(OracleDataTable);
    }      
  }

  public class OracleDataTableSerializer : DbDataTableSerializer
  {
    protected override Type GetSerializedType()
    {
      return typeof(OracleDataTable);
    }

    protected override void Initialize()
    {
      // Owner is looked up with default binding flags, so an Owner property inherited from a base
      // class is still found.
      serializers.Add(new ParentSerializer(GetSerializedType().GetProperty("Owner")));
      // DeclaredOnly limits the lookup to properties declared on OracleDataTable itself; a
      // property that is only inherited makes GetProperty return null.
      serializers.Add(new ChildSerializer(GetSerializedType().GetProperty("SelectCommand", BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)));
      serializers.Add(new ChildSerializer(GetSerializedType().GetProperty("UpdateCommand", BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)));
      serializers.Add(new ChildSerializer(GetSerializedType().GetProperty("InsertCommand", BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)));
      serializers.Add(new ChildSerializer(GetSerializedType().GetProperty("DeleteCommand", BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)));
      serializers.Add(new ChildSerializer(GetSerializedType().GetProperty("Connection", BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)));      
    }
  }
}
