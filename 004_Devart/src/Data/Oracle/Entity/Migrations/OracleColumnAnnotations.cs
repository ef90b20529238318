namespace Devart.Data.Oracle.Entity.Migrations
{
  using System.Collections.Generic;
  using System.Data.Entity.Infrastructure.Annotations;
  using System.Data.Entity.Migrations.Model;

  /// <summary>
  /// <c>OracleColumnAnnotations</c> represents the column annotations specific to Oracle Entity Framework Provider..
  /// </summary>
  public class OracleColumnAnnotations
  {
    /// <summary>
    /// The constructor is private so the class serves only as a holder for its static members and
    /// cannot be instantiated.
    /// </summary>
    private OracleColumnAnnotations()
    {
    }

    /// <summary>
    /// Creates a set of column annotations specific to Oracle Entity Framework Provider.
    /// </summary>
    public static Dictionary<string, AnnotationValues> Create(
      string notNullConstraintName = null,
      string checkConstraintName = null,
      string checkConstraintColumnRestriction = null,
      string checkConstraintExpression = null,
      string virtualColumnExpression = null)
    {
      // A new dictionary is returned on every call, so callers may modify it freely. When every
      // argument is null or empty the result is an empty dictionary, not null.
      Dictionary<string, AnnotationValues> result = new Dictionary<string, AnnotationValues>();
      // Empty strings are skipped like nulls, so an annotation can never carry an empty value.
      // Each annotation is stored with a null old value and the argument as its new value.
      if (!string.IsNullOrEmpty(notNullConstraintName))
        result.Add("NotNullConstraintName", new AnnotationValues(null, notNullConstraintName));
      if (!string.IsNullOrEmpty(checkConstraintName))
        result.Add("CheckConstraintName", new AnnotationValues(null, checkConstraintName));
      if (!string.IsNullOrEmpty(checkConstraintColumnRestriction))
        result.Add("CheckConstraintColumnRestriction", new AnnotationValues(null, checkConstraintColumnRestriction));
      if (!string.IsNullOrEmpty(checkConstraintExpression))
        result.Add("CheckConstraintExpression", new AnnotationValues(null, checkConstraintExpression));
      if (!string.IsNullOrEmpty(virtualColumnExpression))
        result.Add("VirtualColumnExpression", new AnnotationValues(null, virtualColumnExpression));

      return result;
    }

    /// <summary>
    /// This copies the annotation values that Create produced onto the column operation. A key with
    /// no annotation leaves the matching operation property untouched.
    /// </summary>
    internal static void ApplyAnnotations(OracleAddColumnConfiguration operation, ColumnModel columnModel)
    {
      // A column without annotations is a valid case and is left alone rather than treated as an
      // error.
      if (columnModel.Annotations == null || columnModel.Annotations.Count == 0)
        return;

      AnnotationValues values;
      if (columnModel.Annotations.TryGetValue("NotNullConstraintName", out values))
        operation.NotNullConstraintName = (string)values.NewValue;
      if (columnModel.Annotations.TryGetValue("CheckConstraintName", out values))
        operation.CheckConstraintName = (string)values.NewValue;
      if (columnModel.Annotations.TryGetValue("CheckConstraintColumnRestriction", out values))
        operation.CheckConstraintColumnRestriction = (string)values.NewValue;
      if (columnModel.Annotations.TryGetValue("CheckConstraintExpression", out values))
        operation.CheckConstraintExpression = (string)values.NewValue;
      if (columnModel.Annotations.TryGetValue("VirtualColumnExpression", out values))
        operation.VirtualColumnExpression = (string)values.NewValue;
      // Create never writes the DefaultValue key, so this value must come from annotations added
      // elsewhere; it becomes the column's default SQL. The cast throws if the value stored there
      // is not a string.
      if (columnModel.Annotations.TryGetValue("DefaultValue", out values))
        columnModel.DefaultValueSql = (string)values.NewValue;
    }
  }
}
