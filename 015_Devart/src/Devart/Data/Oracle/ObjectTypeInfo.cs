namespace Devart.Data.Oracle
{
  /// <summary>
  /// The description of an Oracle object, collection or table type that values and columns carry.
  /// The describing class is ObjectTypeInfo2, which fills it in from the server once per session.
  /// </summary>
  internal partial class ObjectTypeInfo
  {
    /// <summary>The owner (schema).</summary>
    internal string cgf;

    /// <summary>The type name.</summary>
    internal string cgg;

    /// <summary>The attributes of an object type, in ATTR_NO order.</summary>
    internal ObjectFieldCollection cgd = new ObjectFieldCollection();

    /// <summary>The wire type code: 108 object, 122 collection, 58 opaque.</summary>
    internal int cgh;

    /// <summary>The size of a collection's bound (VARRAY limit).</summary>
    internal int cgi;

    /// <summary>The element of a collection type.</summary>
    internal ColumnInfo3 cgj;

    internal OracleDbType cgk;

    /// <summary>The type's shape as the server describes it; null until described.</summary>
    internal byte[] p;

    private string fullName;

    private ObjectTypeInfo(string owner, string name)
    {
      cgf = owner;
      cgg = name;
      a(this);
    }

    /// <summary>A type of this name, not yet described.</summary>
    internal static ObjectTypeInfo Create(string owner, string name, IConnectionInfo connection)
    {
      return new ObjectTypeInfo(owner, name);
    }

    /// <summary>Takes the full name again after the owner or name changed.</summary>
    internal static void a(ObjectTypeInfo type)
    {
      type.fullName = type.cgf + "." + type.cgg;
    }

    internal string b()
    {
      return cgg;
    }

    internal string c()
    {
      return cgf;
    }

    /// <summary>The type's full name, as "SCHEMA.NAME".</summary>
    internal string d()
    {
      return fullName;
    }

    internal ObjectFieldCollection e()
    {
      return cgd;
    }

    internal OracleDbType g()
    {
      return cgk;
    }
  }
}
