/*
 * Holds the Oracle-specific settings of one index that OracleDdlGenerator reads when writing
 * CREATE INDEX. These are plain-index options (reverse, nosort, bitmap, nologging, column
 * expression, tablespace) and Oracle Text settings (index type, index set name and member,
 * parameters). Each value is a plain field behind a getter and setter pair with no checks.
 */
using Devart.Common.Entity;
using Devart.Data.Oracle.Entity.Configuration;

namespace Devart.Data.Oracle.Entity
{
  internal class OracleIndexDefinition : SequenceEntity
  {
    private bool reverse;
    private bool noSort;
    private bool bitmap;
    private bool noLogging;
    private string columnExpression;
    private string tablespace;
    /// <summary>
    /// None sends the generator down the regular index path, and other values produce an Oracle
    /// Text index.
    /// </summary>
    private OracleTextIndexType indexType;
    private string indexSetName;
    private string indexSetMember;
    private string parameters;

    /// <summary>
    /// The tablespace starts from the configured index tablespace read here, so later configuration
    /// changes don't reach existing instances, and SetTablespace can replace it.
    /// </summary>
    public OracleIndexDefinition()
    {
      SetTablespace(OracleEntityProviderConfig.Instance.DatabaseScript.Index.Tablespace);
    }

    public bool IsReverse()
    {
      return reverse;
    }

    public void SetReverse(bool value)
    {
      reverse = value;
    }

    public bool IsNoSort()
    {
      return noSort;
    }

    public void SetNoSort(bool value)
    {
      noSort = value;
    }

    public bool IsBitmap()
    {
      return bitmap;
    }

    public void SetBitmap(bool value)
    {
      bitmap = value;
    }

    public bool IsNoLogging()
    {
      return noLogging;
    }

    public void SetNoLogging(bool value)
    {
      noLogging = value;
    }

    public string ColumnExpression()
    {
      return columnExpression;
    }

    public void SetColumnExpression(string value)
    {
      columnExpression = value;
    }

    public string Tablespace()
    {
      return tablespace;
    }

    public void SetTablespace(string value)
    {
      tablespace = value;
    }

    public OracleTextIndexType IndexType()
    {
      return indexType;
    }

    public void SetIndexType(OracleTextIndexType value)
    {
      indexType = value;
    }

    public string IndexSetName()
    {
      return indexSetName;
    }

    public void SetIndexSetName(string value)
    {
      indexSetName = value;
    }

    public string IndexSetMember()
    {
      return indexSetMember;
    }

    public void SetIndexSetMember(string value)
    {
      indexSetMember = value;
    }

    /// <summary>
    /// Hides the inherited Create and returns the parameters text. Only calls made through an
    /// OracleIndexDefinition-typed reference, as in the generator, reach this method.
    /// </summary>
    public new string Create()
    {
      return parameters;
    }

    public void SetParameters(string value)
    {
      parameters = value;
    }
  }
}
