using System.Collections.Generic;
using System.Data.Common;
using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity
{
  /// <summary>
  /// The reader OracleEntityCommand returns while OracleEntityProviderServices.HandleNullStringsAsEmptyStrings
  /// is on: a database null in a string result column reads as an empty string (Oracle stores ''
  /// as NULL); other columns keep their nulls.
  /// </summary>
  internal class NullAsEmptyReader : OracleTypedDataReader
  {
    public NullAsEmptyReader(DbDataReader reader, List<TypedExpression> columns) : base(reader, columns)
    {
    }

    public override string GetString(int ordinal)
    {
      if (innerReader.IsDBNull(ordinal) && IsStringColumn(ordinal))
        return string.Empty;
      return base.GetString(ordinal);
    }

    public override bool IsDBNull(int ordinal)
    {
      return innerReader.IsDBNull(ordinal) && !IsStringColumn(ordinal);
    }

    protected override object ReadValue(int ordinal)
    {
      if (innerReader.IsDBNull(ordinal) && IsStringColumn(ordinal))
        return string.Empty;
      return base.ReadValue(ordinal);
    }

    private bool IsStringColumn(int ordinal)
    {
      return resultColumns != null && ordinal < resultColumns.Count && resultColumns[ordinal] != null && resultColumns[ordinal].PrimitiveTypeKind == PrimitiveTypeKind.String;
    }
  }
}
