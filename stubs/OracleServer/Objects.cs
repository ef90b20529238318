// Stand-in for the Oracle server (part of stubs/OracleServer): object and collection types.
// CREATE TYPE ... AS OBJECT / VARRAY(n) OF / TABLE OF keeps the type (an id, its attributes or
// element), a constructor function per type builds the value's pickled image as the provider's
// UdtSerializer and CollectionSerializer read it, and SQLite stores that image in the column;
// dbms_pickler.get_type_shape, ALL_TYPES, ALL_TYPE_ATTRS and ALL_COLL_TYPES describe the type.
// A REF is the row's SQLite rowid and its object table's name; UTL_REF.SELECT_OBJECT reads it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace OracleServer
{
  /// <summary>An object type: owner, name, its 16-byte id and its attributes (name, declared type); a collection type has an element type instead (and a VARRAY its bound).</summary>
  internal sealed class ObjectType
  {
    public string Owner, Name;
    public byte[] Oid;
    public List<string[]> Attributes = new List<string[]>();
    public string Element;
    public int Bound;
  }

  internal sealed partial class SqlSession
  {
    private int typesSeen = -1;

    /// <summary>CREATE [OR REPLACE] TYPE [BODY], CREATE TABLE x OF type, DROP TYPE; null for other statements, else the SQL to run instead ("" for none).</summary>
    private string TypeDdl(string sql)
    {
      Match m = Regex.Match(sql, @"^CREATE\s+(?:OR\s+REPLACE\s+)?TYPE\s+(BODY\s+)?(?:""?\w+""?\.)?""?(\w+)""?\s+(?:AS|IS)\b\s*(OBJECT\s*\()?", RegexOptions.IgnoreCase | RegexOptions.Singleline);
      if (m.Success)
      {
        Commit();
        if (m.Groups[1].Success) return ""; // a type body: its member functions are not run here
        ObjectType type = new ObjectType { Owner = User.ToUpperInvariant(), Name = m.Groups[2].Value.ToUpperInvariant(), Oid = Guid.NewGuid().ToByteArray() };
        if (!m.Groups[3].Success)
        {
          // A collection: VARRAY(n) OF element, or TABLE OF element (a nested table).
          Match c = Regex.Match(sql.Substring(m.Index + m.Length), @"^(?:(?:VARRAY|VARYING\s+ARRAY)\s*\(\s*(\d+)\s*\)|(TABLE))\s+OF\s+(.+?)(?:\s+NOT\s+NULL)?\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
          if (!c.Success) throw new OraException(22900, "the stand-in creates object and collection types only (AS OBJECT, VARRAY, TABLE OF)");
          type.Bound = c.Groups[1].Success ? int.Parse(c.Groups[1].Value) : 0;
          type.Element = c.Groups[3].Value.Trim().ToUpperInvariant();
          engine.StoreType(type);
          return "";
        }
        int open = m.Index + m.Length - 1;
        string body = sql.Substring(open + 1, Closing(sql, open) - open - 1);
        foreach (string attr in SplitArguments(body))
        {
          Match a = Regex.Match(attr.Trim(), @"^""?(\w+)""?\s+(.+)$", RegexOptions.Singleline);
          if (!a.Success || Regex.IsMatch(attr.Trim(), @"^(MEMBER|STATIC|MAP|ORDER|CONSTRUCTOR|FINAL|NOT)\b", RegexOptions.IgnoreCase)) continue;
          type.Attributes.Add(new[] { a.Groups[1].Value.ToUpperInvariant(), a.Groups[2].Value.Trim().ToUpperInvariant() });
        }
        engine.StoreType(type);
        return "";
      }
      m = Regex.Match(sql, @"^CREATE\s+TABLE\s+(""?\w+""?(?:\.""?\w+""?)?)\s+OF\s+(?:\w+\.)?""?(\w+)""?\s*;?$", RegexOptions.IgnoreCase);
      if (m.Success)
      {
        // An object table: a row per object, its columns the type's attributes.
        ObjectType type = engine.Type(m.Groups[2].Value);
        if (type == null) throw new OraException(902, "invalid datatype");
        engine.ObjectTables[AqName(m.Groups[1].Value)] = type.Name;
        return "CREATE TABLE " + m.Groups[1].Value + " (" + string.Join(", ", type.Attributes.ConvertAll(a => a[0] + " " + a[1])) + ")";
      }
      // A nested-table column's storage table: the stand-in keeps the value in the column.
      if (Regex.IsMatch(sql, @"^CREATE\s+TABLE\b.*\bNESTED\s+TABLE\b", RegexOptions.IgnoreCase | RegexOptions.Singleline))
        return Regex.Replace(sql, @"\s+NESTED\s+TABLE\s+""?\w+""?\s+STORE\s+AS\s+""?\w+""?", "", RegexOptions.IgnoreCase);
      m = Regex.Match(sql, @"^DROP\s+TYPE\s+(BODY\s+)?(?:\w+\.)?""?(\w+)""?(\s+FORCE)?\s*;?$", RegexOptions.IgnoreCase);
      if (!m.Success) return null;
      Commit();
      if (!m.Groups[1].Success) engine.DropType(m.Groups[2].Value);
      return "";
    }

    /// <summary>Registers a constructor function for each type (again after a type changes) and fills the type views.</summary>
    private void RefreshTypes()
    {
      int version = engine.TypeVersion;
      if (version == typesSeen) return;
      typesSeen = version;
      Exec("DELETE FROM temp.ALL_TYPES; DELETE FROM temp.ALL_TYPE_ATTRS; DELETE FROM temp.ALL_COLL_TYPES;");
      foreach (ObjectType type in engine.Types())
      {
        ObjectType t = type;
        conn.CreateFunction(t.Name, (object[] args) => (object) Image(t, args));
        Insert("INSERT INTO temp.ALL_TYPES VALUES (@0, @1, @2, @3, @4, 'NO')", t.Owner, t.Name, t.Oid, t.Element != null ? "COLLECTION" : "OBJECT", (long) t.Attributes.Count);
        if (t.Element != null)
        {
          ObjectType element = engine.Type(t.Element);
          Insert("INSERT INTO temp.ALL_COLL_TYPES VALUES (@0, @1, @2, @3)", t.Owner, t.Name,
            element != null ? element.Owner : null, element != null ? element.Name : (string) TypePart(t.Element, 0));
        }
        for (int i = 0; i < t.Attributes.Count; i++)
        {
          // A REF attribute names the type it points to.
          ObjectType nested = engine.Type(Regex.Replace(t.Attributes[i][1], @"^REF\s+", ""));
          Insert("INSERT INTO temp.ALL_TYPE_ATTRS VALUES (@0, @1, @2, @3, @4, @5, @6)", t.Owner, t.Name, t.Attributes[i][0], nested != null ? nested.Owner : null,
            nested != null ? nested.Name : (string) TypePart(t.Attributes[i][1], 0), Regex.IsMatch(t.Attributes[i][1], "^(VARCHAR|CHAR|CLOB)") ? "CHAR_CS" : null, (long) i + 1);
        }
      }
    }

    private void Insert(string sql, params object[] values)
    {
      using (SqliteCommand cmd = conn.CreateCommand())
      {
        cmd.CommandText = sql;
        for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@" + i, values[i] ?? DBNull.Value);
        cmd.ExecuteNonQuery();
      }
    }

    /// <summary>
    /// A value's pickled image: flags 0x84 (no type header), a version byte 1, the total length
    /// (254 and a big-endian Int32), then each attribute - 255 for NULL, a nested object's length
    /// and image, or a scalar's length and bytes in Oracle's format.
    /// </summary>
    internal static byte[] Image(ObjectType type, object[] args)
    {
      MemoryStream body = new MemoryStream();
      // A collection's image: a flags byte and the element count, then the elements as attributes.
      if (type.Element != null) { body.WriteByte(0); WriteLength(body, args.Length); }
      else if (args.Length != type.Attributes.Count) throw new OraException(6553, "PLS-306: wrong number or types of arguments in call to '" + type.Name + "'");
      for (int i = 0; i < args.Length; i++)
      {
        byte[] bytes = args[i] == null ? null : AttributeBytes(type.Element ?? type.Attributes[i][1], args[i]);
        if (bytes == null) { body.WriteByte(255); continue; }
        WriteLength(body, bytes.Length);
        body.Write(bytes, 0, bytes.Length);
      }
      MemoryStream image = new MemoryStream();
      image.WriteByte(0x84); image.WriteByte(1); image.WriteByte(254);
      int total = 7 + (int) body.Length;
      image.WriteByte((byte) (total >> 24)); image.WriteByte((byte) (total >> 16)); image.WriteByte((byte) (total >> 8)); image.WriteByte((byte) total);
      body.WriteTo(image);
      return image.ToArray();
    }

    private static byte[] AttributeBytes(string declared, object value)
    {
      string t = declared.ToUpperInvariant();
      if (value is byte[] && !t.StartsWith("RAW")) return (byte[]) value; // a nested object's or collection's image, a REF
      if (t.StartsWith("NUMBER") || t.StartsWith("INT") || t.StartsWith("FLOAT") || t.StartsWith("DEC")) return OraValue.Encode(value, 2);
      if (t.StartsWith("DATE")) return OraValue.Encode(value, 12);
      if (t.StartsWith("TIMESTAMP")) return OraValue.Encode(value, 180);
      return OraValue.Encode(value, t.StartsWith("RAW") ? (byte) 23 : (byte) 1);
    }

    private static void WriteLength(Stream s, int length)
    {
      if (length <= 245) { s.WriteByte((byte) length); return; }
      s.WriteByte(254);
      s.WriteByte((byte) (length >> 24)); s.WriteByte((byte) (length >> 16)); s.WriteByte((byte) (length >> 8)); s.WriteByte((byte) length);
    }

    /// <summary>
    /// A type's shape as ObjectTypeInfo2.ParseTypeShape reads it: total length (Int32), a byte,
    /// version 1, two Int16, a byte, then a byte, an Int16 and the fields' length (Int32), each
    /// attribute's tag and settings, and the end tag 42. A collection's one field is tag 28 (an
    /// Int32, the bound, 3 for a VARRAY), the end tag, then its element's field. Numbers are big-endian.
    /// </summary>
    internal byte[] Shape(ObjectType type)
    {
      MemoryStream fields = new MemoryStream();
      if (type.Element != null)
      {
        fields.WriteByte(28); Int32(fields, 0); Int32(fields, type.Bound); fields.WriteByte((byte) (type.Bound > 0 ? 3 : 2));
        fields.WriteByte(42);
        Field(fields, type.Element);
      }
      foreach (string[] attr in type.Attributes) Field(fields, attr[1]);
      fields.WriteByte(42);
      MemoryStream shape = new MemoryStream();
      int total = 4 + 1 + 1 + 2 + 2 + 1 + 1 + 2 + 4 + (int) fields.Length;
      Int32(shape, total); shape.WriteByte(0); shape.WriteByte(1); Int16(shape, 0); Int16(shape, type.Element != null ? 1 : type.Attributes.Count); shape.WriteByte(0);
      shape.WriteByte(0); Int16(shape, 0); Int32(shape, (int) fields.Length);
      fields.WriteTo(shape);
      return shape.ToArray();
    }

    /// <summary>One attribute's (or element's) tag and settings: 7 VARCHAR2, 1 CHAR, 3 NUMBER(p,s), 2 DATE, 19 RAW, 9 REF, 27 an object or collection.</summary>
    private void Field(Stream fields, string t)
    {
      Match size = Regex.Match(t, @"\(\s*(\d+)\s*(?:,\s*(-?\d+)\s*)?\)");
      int n = size.Success ? int.Parse(size.Groups[1].Value) : 0;
      if (Regex.IsMatch(t, @"^REF\s")) fields.WriteByte(9);
      else if (engine.Type(t) != null) { fields.WriteByte(27); Int32(fields, 0); fields.WriteByte(108); }
      else if (t.StartsWith("NUMBER") || t.StartsWith("DEC")) { fields.WriteByte(3); fields.WriteByte((byte) n); fields.WriteByte((byte) (size.Groups[2].Success ? int.Parse(size.Groups[2].Value) : 0)); }
      else if (t.StartsWith("INT")) { fields.WriteByte(3); fields.WriteByte(38); fields.WriteByte(0); }
      else if (t.StartsWith("DATE")) fields.WriteByte(2);
      else if (t.StartsWith("RAW")) { fields.WriteByte(19); Int16(fields, n); }
      else { fields.WriteByte(t.StartsWith("CHAR") ? (byte) 1 : (byte) 7); Int16(fields, n > 0 ? n : 4000); fields.WriteByte(1); Int16(fields, 0); }
    }

    /// <summary>REF(alias) in a statement: the REF of the row of the object table the alias names (ORA_REF of its name and rowid).</summary>
    private string RefCall(string sql, string alias)
    {
      Match from = Regex.Match(Masked(sql), @"(?:\bFROM|\bJOIN|,)\s+(?:""?\w+""?\.)?(""?\w+""?)(?:\s+AS)?\s+" + Regex.Escape(alias) + @"\b", RegexOptions.IgnoreCase);
      string table = from.Success ? OraName(from.Groups[1].Value) : OraName(alias), type;
      if (!engine.ObjectTables.TryGetValue(table, out type)) throw new OraException(904, "\"" + alias.ToUpperInvariant() + "\": invalid identifier");
      string call = Rewrite("REF(" + alias + ")", "ORA_REF('" + table + "', " + alias + ".rowid)");
      refColumns[call] = type;
      return call;
    }

    private readonly Dictionary<string, string> refColumns = new Dictionary<string, string>();

    /// <summary>A REF: the row's rowid (8 bytes, big-endian), then its object table's name.</summary>
    private static byte[] Reference(string table, long rowid)
    {
      byte[] name = Encoding.UTF8.GetBytes(table);
      byte[] reference = new byte[8 + name.Length];
      for (int i = 0; i < 8; i++) reference[i] = (byte) (rowid >> (56 - 8 * i));
      Buffer.BlockCopy(name, 0, reference, 8, name.Length);
      return reference;
    }

    /// <summary>UTL_REF.SELECT_OBJECT: the image of the object a REF points to (ORA-21700 when its row is gone).</summary>
    private byte[] Dereference(byte[] reference)
    {
      OraException dangling = new OraException(21700, "object does not exist or is marked for delete");
      if (reference == null || reference.Length <= 8) throw dangling;
      long rowid = 0;
      for (int i = 0; i < 8; i++) rowid = rowid << 8 | reference[i];
      string table = Encoding.UTF8.GetString(reference, 8, reference.Length - 8), typeName;
      ObjectType type = engine.ObjectTables.TryGetValue(table, out typeName) ? engine.Type(typeName) : null;
      if (type == null) throw dangling;
      using (SqliteCommand cmd = conn.CreateCommand())
      {
        cmd.CommandText = "SELECT " + string.Join(", ", type.Attributes.ConvertAll(a => a[0])) + " FROM \"" + table + "\" WHERE rowid = @r";
        cmd.Parameters.AddWithValue("@r", rowid);
        using (SqliteDataReader reader = cmd.ExecuteReader())
        {
          if (!reader.Read()) throw dangling;
          object[] values = new object[reader.FieldCount];
          for (int i = 0; i < values.Length; i++) values[i] = reader.IsDBNull(i) ? null : reader.GetValue(i);
          return Image(type, values);
        }
      }
    }

    private static void Int16(Stream s, int v) { s.WriteByte((byte) (v >> 8)); s.WriteByte((byte) v); }

    private static void Int32(Stream s, int v) { Int16(s, v >> 16); Int16(s, v); }
  }

  public sealed partial class SqlEngine
  {
    private readonly Dictionary<string, ObjectType> types = new Dictionary<string, ObjectType>(StringComparer.OrdinalIgnoreCase);
    internal int TypeVersion;
    /// <summary>Each object table (CREATE TABLE t OF type) and its type's name, which a REF's table names.</summary>
    internal readonly System.Collections.Concurrent.ConcurrentDictionary<string, string> ObjectTables = new System.Collections.Concurrent.ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);

    internal void StoreType(ObjectType type)
    {
      lock (types) { types[type.Name] = type; TypeVersion++; }
    }

    internal void DropType(string name)
    {
      lock (types)
      {
        if (!types.Remove(name)) throw new OraException(4043, "object " + name.ToUpperInvariant() + " does not exist");
        TypeVersion++;
      }
    }

    /// <summary>The type a declared column or attribute type names, or null.</summary>
    internal ObjectType Type(string name)
    {
      Match m = Regex.Match(name ?? "", @"^(?:""?\w+""?\.)?""?(\w+)""?$");
      ObjectType type;
      lock (types) return m.Success && types.TryGetValue(m.Groups[1].Value, out type) ? type : null;
    }

    internal ObjectType[] Types() { lock (types) return new List<ObjectType>(types.Values).ToArray(); }
  }
}
