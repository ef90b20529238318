/*
 * Carries one column's metadata: nullability, identity, computed and timestamp flags, server type,
 * default value, and the names and expression of its NOT NULL and check constraints. Every
 * property is a plain field accessor with no checks, so null or empty strings pass through
 * unchanged. The column's name is not held here; SchemaValidator reads it through the inherited
 * GetLabel.
 */
#region Using Directives

using System;

#endregion

namespace Devart.Common.Entity
{
  internal class ColumnInfo : EntityBase
  {
    private bool _isNullable;
    private bool _isIdentity;
    private bool _isComputed;
    private bool _isTimestamp;
    private string _serverType;
    private string _defaultValue;
    private string _notNullConstraintName;
    private string _checkConstraintName;
    private string _checkConstraintExpression;
    private string _checkConstraintColumnRestriction;

    /// <summary>
    /// Protected so that instances come from Create or from a subclass, not from outside code.
    /// </summary>
    protected ColumnInfo()
    {
    }

    /// <summary>
    /// Returns a new instance on each call; the Obsolete attribute only raises a compile warning
    /// where Create is called directly.
    /// </summary>
    [Obsolete("Do not use this constructor explicitly. Use DbObjectFactory for creating an instance of this class.")]
    public static ColumnInfo Create()
    {
      return new ColumnInfo();
    }

    public bool IsNullable
    {
      get { return _isNullable; }
      set { _isNullable = value; }
    }

    public bool IsIdentity
    {
      get { return _isIdentity; }
      set { _isIdentity = value; }
    }

    public bool IsComputed
    {
      get { return _isComputed; }
      set { _isComputed = value; }
    }

    public bool IsTimestamp
    {
      get { return _isTimestamp; }
      set { _isTimestamp = value; }
    }

    public string ServerType
    {
      get { return _serverType; }
      set { _serverType = value; }
    }

    public string DefaultValue
    {
      get { return _defaultValue; }
      set { _defaultValue = value; }
    }

    public string NotNullConstraintName
    {
      get { return _notNullConstraintName; }
      set { _notNullConstraintName = value; }
    }

    public string CheckConstraintName
    {
      get { return _checkConstraintName; }
      set { _checkConstraintName = value; }
    }

    public string CheckConstraintExpression
    {
      get { return _checkConstraintExpression; }
      set { _checkConstraintExpression = value; }
    }

    public string CheckConstraintColumnRestriction
    {
      get { return _checkConstraintColumnRestriction; }
      set { _checkConstraintColumnRestriction = value; }
    }
  }
}
