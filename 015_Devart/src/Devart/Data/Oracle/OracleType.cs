using System;
using System.Collections;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// An Oracle object or collection type as the session describes it: its name "OWNER.NAME", its
  /// kind and its attributes.
  /// </summary>
  public class OracleType
  {
    private readonly ObjectTypeInfo type;
    private OracleAttributeCollection attributes;

    internal OracleType(ObjectTypeInfo type)
    {
      this.type = type;
    }

    /// <summary>The type of this name ("OWNER.NAME", or "NAME" in the user's schema) as the connection's session describes it.</summary>
    public static OracleType GetObjectType(string typeName, OracleConnection connection)
    {
      return new OracleType(DbObjectBase.FindType(typeName, connection));
    }

    internal ObjectTypeInfo TypeInfo
    {
      get { return type; }
    }

    public string Name
    {
      get { return type.d(); }
    }

    public string Schema
    {
      get { return type.c(); }
    }

    /// <summary>The owner, as the object wizard's generator names it.</summary>
    public string SchemaName
    {
      get { return type.c(); }
    }

    /// <summary>The name without the owner.</summary>
    public string TypeName
    {
      get { return type.b(); }
    }

    /// <summary>Object, Array or Table.</summary>
    public OracleDbType DbType
    {
      get { return type.g(); }
    }

    public OracleAttributeCollection Attributes
    {
      get
      {
        if (attributes == null)
        {
          attributes = new OracleAttributeCollection();
          foreach (ColumnInfo3 column in type.e())
            attributes.Add(new OracleAttribute(column));
        }
        return attributes;
      }
    }

    public override string ToString()
    {
      return Name;
    }
  }

  /// <summary>An attribute of an object type.</summary>
  public class OracleAttribute
  {
    private readonly ColumnInfo3 column;

    internal OracleAttribute(ColumnInfo3 column)
    {
      this.column = column;
    }

    public string Name
    {
      get { return column.GetName(); }
    }

    public OracleDbType DbType
    {
      get { return column.GetDbType(); }
    }

    public int Precision
    {
      get { return column.GetPrecision(); }
    }

    public int Scale
    {
      get { return column.GetScale(); }
    }

    /// <summary>The type of an object, collection or REF attribute; null for a scalar one.</summary>
    public OracleType ObjectType
    {
      get { return column.GetNestedSchema() == null ? null : new OracleType(column.GetNestedSchema()); }
    }
  }

  public class OracleAttributeCollection : CollectionBase
  {
    internal void Add(OracleAttribute attribute)
    {
      List.Add(attribute);
    }

    public OracleAttribute this[int index]
    {
      get { return (OracleAttribute)List[index]; }
    }

    /// <summary>The attribute of this name (any case), or null.</summary>
    public OracleAttribute this[string name]
    {
      get
      {
        foreach (OracleAttribute attribute in List)
          if (string.Equals(attribute.Name, name, StringComparison.OrdinalIgnoreCase))
            return attribute;
        return null;
      }
    }
  }
}
