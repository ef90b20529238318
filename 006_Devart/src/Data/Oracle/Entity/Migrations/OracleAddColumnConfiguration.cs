namespace Devart.Data.Oracle.Entity.Migrations
{
  using Devart.Common.Entity.Migrations;

  /// <summary>
  /// Holds string options for adding a column; all of them are null unless set.
  /// </summary>
  public class OracleAddColumnConfiguration : OperationConfiguration
  {
    private string notNullConstraintName;
    private string checkConstraintName;
    private string checkConstraintColumnRestriction;
    private string checkConstraintExpression;
    private string virtualColumnExpression;
    
    public OracleAddColumnConfiguration()
    {
    }

    /// <summary>
    /// Gets or sets name of Not Null constraint to be created when a column is added.
    /// </summary>
    /// <value>The name of NOT NULL constraint with SqlDataType for such columns as Blob, Clob, NClob etc</value>
    /// <remarks>declarative ocnstraint name, specified for a column will be ignored</remarks>
    public string NotNullConstraintName
    {
      get
      {
        return this.notNullConstraintName;
      }
      set
      {
        this.notNullConstraintName = value;
      }
    }

    /// <summary>
    /// Gets or sets name of Check constraint to be created when a column is added.
    /// </summary>
    /// <value>The name of constraint which will be specified to column enum value check constraint</value>
    /// <remarks>declarative constraint name, specified for a column will be ignored</remarks>    
    public string CheckConstraintName
    {
      get
      {
        return this.checkConstraintName;
      }
      set
      {
        this.checkConstraintName = value;
      }
    }    
    /// <summary>
    /// Gets or sets column restriction for Check constraint.
    /// </summary>
    /// <value>The column restriction for enum column CHECK constraints in database</value>
    /// <remarks>This property should specify 'IN' or 'NOT IN' restriction. It is NOT RECOMMENDED by Oracle</remarks>
    public string CheckConstraintColumnRestriction
    {
      get
      {
        return this.checkConstraintColumnRestriction;
      }
      set
      {
        this.checkConstraintColumnRestriction = value;
      }
    }

    /// <summary>
    /// Gets or sets expression for Check constraint.
    /// </summary>
    /// <value>The expression for enum column CHECK constraints in database</value>
    /// <remarks>This property should specify restriction like '(COLUMN in (SomeEnumValues))' or '(COLUMN not in (SomeEnumValues))'</remarks>
    public string CheckConstraintExpression
    {
      get
      {
        return this.checkConstraintExpression;
      }
      set
      {
        this.checkConstraintExpression = value;
      }
    }

    /// <summary>
    /// Gets or sets VIRTUAL column expression.
    /// </summary>
    /// <value>The expression for VIRTUAL column</value>
    /// <remarks>This property should specify VIRTUAL column expression for adding column operations</remarks>
    public string VirtualColumnExpression
    {
      get
      {
        return this.virtualColumnExpression;
      }
      set
      {
        this.virtualColumnExpression = value;
      }
    }
  }
}
