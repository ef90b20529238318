/*
 * Holds the options for an Oracle create-index migration operation as settable properties, which
 * CreateIndexConfigurationReader fills. Only Tablespace starts with a value other than its type's
 * default: the constructor copies it from the provider-wide index script settings.
 * CreateIndexConfiguration is an empty subclass hidden from editor browsing.
 */
namespace Devart.Data.Oracle.Entity.Migrations
{
  using System;
  using System.ComponentModel;
  using System.Data.Entity.Migrations.Model;

  using Devart.Common.Entity.Migrations;
  using Devart.Data.Oracle.Entity.Configuration;

  public class OracleCreateIndexConfiguration : OperationConfiguration
  {
    private bool isBitmap;
    private bool reversed;
    private bool unsorted;
    private bool unlogged;

    private string expression;
    private string tablespace;

    /// <summary>
    /// Stays at the enum's zero value unless the reader or a caller sets it.
    /// </summary>
    private CtxIndexType ctxIndexType;
    private string ctxIndexSet;
    private string ctxIndexSetColumns;
    private string ctxParameters;

    public OracleCreateIndexConfiguration()
    {
      // Copied once at construction, so a later change to the global setting affects only
      // configurations created afterwards.
      this.Tablespace = OracleEntityProviderConfig.Instance.DatabaseScript.Index.Tablespace;
    }

    public bool IsBitmap
    {
      get { return this.isBitmap; }
      set { this.isBitmap = value; }
    }

    public bool Reversed
    {
      get { return this.reversed; }
      set { this.reversed = value; }
    }

    public bool Unsorted
    {
      get { return this.unsorted; }
      set { this.unsorted = value; }
    }

    public bool Unlogged
    {
      get { return this.unlogged; }
      set { this.unlogged = value; }
    }

    public string Expression
    {
      get { return this.expression; }
      set { this.expression = value; }
    }

    public string Tablespace
    {
      get { return this.tablespace; }
      set { this.tablespace = value; }
    }

    public CtxIndexType CtxIndexType
    {
      get { return this.ctxIndexType; }
      set { this.ctxIndexType = value; }
    }

    public string CtxIndexSet
    {
      get { return this.ctxIndexSet; }
      set { this.ctxIndexSet = value; }
    }

    public string CtxIndexSetColumns
    {
      get { return this.ctxIndexSetColumns; }
      set { this.ctxIndexSetColumns = value; }
    }

    public string CtxParameters
    {
      get { return this.ctxParameters; }
      set { this.ctxParameters = value; }
    }
  }

  /// <summary>
  /// Inherits every option and the Tablespace default and adds nothing; EditorBrowsable keeps it
  /// out of editor completion lists.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class CreateIndexConfiguration : OracleCreateIndexConfiguration
  {
    public CreateIndexConfiguration()
    {
    }
  }
}
