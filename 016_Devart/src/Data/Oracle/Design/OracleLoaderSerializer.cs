/*
 * Code serializer for OracleLoader built on ReferenceSerializer: Initialize registers the loader's
 * Connection property as a child to serialize, looked up on the type that GetSerializedType names.
 */
using System;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Reflection;
using System.Resources;
using System.CodeDom;
using Devart.Common;
using Devart.Data.Oracle;
using Devart.Common.Design;
using Devart.Data.Design;

namespace Devart.Data.Oracle.Design
{
  public class OracleLoaderSerializer : ReferenceSerializer
  {
    protected override void Initialize()
    {
      // DeclaredOnly finds Connection only if OracleLoader declares it itself; an inherited one
      // would give null.
      serializers.Add(new Devart.Common.Design.ChildSerializer(GetSerializedType().GetProperty("Connection", BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)));
    }

    protected override Type GetSerializedType()
    {
      return typeof(OracleLoader);
    }
  }
}
