/*
 * Describes one restriction used by metadata predicates: the property it stands for ("Name" or
 * "SchemaName"), the SQL text substituted for it, and an index. Instances come only from the
 * factory methods, and all setters are private, so a filter does not change after creation.
 * ForName and ForSchemaName use index -1, which OracleMetadataPredicateTranslator treats as
 * fitting any owner. A non-negative index ties the filter to the first owner it meets there.
 */
namespace Devart.Data.Oracle.Entity
{
  internal class RestrictionFilter
  {
    private string propertyName;
    private string filterValue;
    private bool isSchemaName;
    private int index;

    private RestrictionFilter()
    {
    }

    public static RestrictionFilter ForName(string value)
    {
      return CreateNameFilter(value, -1);
    }

    /// <summary>
    /// The index lets several filters on the same property serve different owners within one
    /// predicate.
    /// </summary>
    public static RestrictionFilter CreateNameFilter(string value, int index)
    {
      RestrictionFilter filter = new RestrictionFilter();
      filter.SetIsSchemaName(false);
      filter.SetPropertyName("Name");
      filter.SetFilterValue(value);
      filter.SetIndex(index);
      return filter;
    }

    public static RestrictionFilter ForSchemaName(string value)
    {
      return CreateSchemaFilter(value, -1);
    }

    public static RestrictionFilter CreateSchemaFilter(string value, int index)
    {
      RestrictionFilter filter = new RestrictionFilter();
      filter.SetIsSchemaName(true);
      filter.SetPropertyName("SchemaName");
      filter.SetFilterValue(value);
      filter.SetIndex(index);
      return filter;
    }

    public string GetPropertyName()
    {
      return propertyName;
    }

    private void SetPropertyName(string value)
    {
      propertyName = value;
    }

    public string GetFilterValue()
    {
      return filterValue;
    }

    private void SetFilterValue(string value)
    {
      filterValue = value;
    }

    public bool IsSchemaName()
    {
      return isSchemaName;
    }

    private void SetIsSchemaName(bool value)
    {
      isSchemaName = value;
    }

    public int GetIndex()
    {
      return index;
    }

    private void SetIndex(int value)
    {
      index = value;
    }
  }
}
