// Stand-in for EF Core 1.x's scaffolding pipeline (Microsoft.EntityFrameworkCore.Scaffolding.Internal,
// .Metadata, .Storage): the tools resolve IScaffoldingModelFactory, whose relational base asks the
// provider's IDatabaseModelFactory for the database model and turns each table into an entity type
// and each column into a property of the CLR type the provider's type mapper gives. The model is a
// plain read-only shape of entity types, properties, keys and foreign keys with annotations.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Scaffolding.Metadata;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.Logging;

namespace Microsoft.EntityFrameworkCore.Storage
{
  /// <summary>A store type and the CLR type its values read as.</summary>
  public class RelationalTypeMapping
  {
    public RelationalTypeMapping(string storeType, Type clrType)
    {
      StoreType = storeType;
      ClrType = clrType;
    }

    public string StoreType { get; private set; }
    public Type ClrType { get; private set; }
  }

  public interface IRelationalTypeMapper
  {
    /// <summary>The mapping of a store type name such as "varchar2(20)", or null when the type is not supported.</summary>
    RelationalTypeMapping FindMapping(string storeType);
  }
}

namespace Microsoft.EntityFrameworkCore.Metadata
{
  public interface IAnnotatable
  {
    object this[string name] { get; }
  }

  public interface IModel : IAnnotatable
  {
    IEnumerable<IEntityType> GetEntityTypes();
    IEntityType FindEntityType(string name);
  }

  public interface IEntityType : IAnnotatable
  {
    string Name { get; }
    IEnumerable<IProperty> GetProperties();
    IProperty FindProperty(string name);
    IReadOnlyList<IProperty> FindPrimaryKey();
    IEnumerable<IForeignKey> GetForeignKeys();
  }

  public interface IProperty : IAnnotatable
  {
    string Name { get; }
    Type ClrType { get; }
    bool IsNullable { get; }
    ValueGenerated ValueGenerated { get; }
    int? MaxLength { get; }
  }

  public interface IForeignKey : IAnnotatable
  {
    IReadOnlyList<IProperty> Properties { get; }
    IEntityType PrincipalEntityType { get; }
    IReadOnlyList<IProperty> PrincipalKey { get; }
  }

  /// <summary>The table, schema and column names (annotations "Relational:...") a provider reads for a model item.</summary>
  public interface IRelationalAnnotationProvider
  {
    string TableName(IEntityType entityType);
    string Schema(IEntityType entityType);
    string ColumnName(IProperty property);
    string ColumnType(IProperty property);
  }

  public class ScaffoldingModelAnnotations
  {
    private readonly Annotatable model;
    internal ScaffoldingModelAnnotations(Annotatable model) { this.model = model; }

    public string UseProviderMethodName
    {
      get { return (string)model["Scaffolding:UseProviderMethodName"]; }
      set { model.Annotations["Scaffolding:UseProviderMethodName"] = value; }
    }
  }

  public static class ScaffoldingMetadataExtensions
  {
    public static ScaffoldingModelAnnotations Scaffolding(this IModel model)
    {
      return new ScaffoldingModelAnnotations((Annotatable)model);
    }
  }

  public class Annotatable : IAnnotatable
  {
    public Dictionary<string, object> Annotations { get; } = new Dictionary<string, object>();
    public object this[string name] { get { object value; return Annotations.TryGetValue(name, out value) ? value : null; } }
  }

  public class Model : Annotatable, IModel
  {
    public List<EntityType> EntityTypes { get; } = new List<EntityType>();
    public IEnumerable<IEntityType> GetEntityTypes() { return EntityTypes; }
    public IEntityType FindEntityType(string name) { return EntityTypes.FirstOrDefault(e => e.Name == name); }
  }

  public class EntityType : Annotatable, IEntityType
  {
    public string Name { get; set; }
    public List<Property> Properties { get; } = new List<Property>();
    public List<IProperty> PrimaryKey { get; } = new List<IProperty>();
    public List<ForeignKey> ForeignKeys { get; } = new List<ForeignKey>();
    public IEnumerable<IProperty> GetProperties() { return Properties; }
    public IProperty FindProperty(string name) { return Properties.FirstOrDefault(p => p.Name == name); }
    public IReadOnlyList<IProperty> FindPrimaryKey() { return PrimaryKey.Count == 0 ? null : PrimaryKey; }
    public IEnumerable<IForeignKey> GetForeignKeys() { return ForeignKeys; }
  }

  public class Property : Annotatable, IProperty
  {
    public string Name { get; set; }
    public Type ClrType { get; set; }
    public bool IsNullable { get; set; }
    public ValueGenerated ValueGenerated { get; set; }
    public int? MaxLength { get; set; }
  }

  public class ForeignKey : Annotatable, IForeignKey
  {
    public List<IProperty> Properties { get; } = new List<IProperty>();
    public IEntityType PrincipalEntityType { get; set; }
    public List<IProperty> PrincipalKey { get; } = new List<IProperty>();
    IReadOnlyList<IProperty> IForeignKey.Properties { get { return Properties; } }
    IReadOnlyList<IProperty> IForeignKey.PrincipalKey { get { return PrincipalKey; } }
  }
}

namespace Microsoft.EntityFrameworkCore.Scaffolding.Internal
{
  using Microsoft.EntityFrameworkCore.Scaffolding;

  /// <summary>Makes C# identifiers from database names: "ORDER_ITEMS" gives "OrderItems", "orderId" stays "OrderId".</summary>
  public class CandidateNamingService
  {
    public virtual string GenerateCandidateIdentifier(string originalIdentifier)
    {
      var result = new StringBuilder();
      foreach (string part in originalIdentifier.Split(c => !char.IsLetterOrDigit(c)))
      {
        if (part.Length == 0)
          continue;
        string word = part.ToUpperInvariant() == part ? part.ToLowerInvariant() : part;
        result.Append(char.ToUpperInvariant(word[0])).Append(word.Substring(1));
      }
      if (result.Length == 0 || char.IsDigit(result[0]))
        result.Insert(0, '_');
      return result.ToString();
    }
  }

  internal static class SplitExtensions
  {
    public static IEnumerable<string> Split(this string text, Func<char, bool> isSeparator)
    {
      int start = 0;
      for (int i = 0; i <= text.Length; i++)
        if (i == text.Length || isSeparator(text[i]))
        {
          yield return text.Substring(start, i - start);
          start = i + 1;
        }
    }
  }

  public interface IScaffoldingModelFactory
  {
    IModel Create(string connectionString, TableSelectionSet tableSelectionSet);
  }

  public class RelationalScaffoldingModelFactory : IScaffoldingModelFactory
  {
    private readonly IRelationalTypeMapper typeMapper;
    private readonly IDatabaseModelFactory databaseModelFactory;
    private readonly CandidateNamingService candidateNamingService;

    public RelationalScaffoldingModelFactory(ILoggerFactory loggerFactory, IRelationalTypeMapper typeMapper,
      IDatabaseModelFactory databaseModelFactory, CandidateNamingService candidateNamingService)
    {
      Logger = loggerFactory.CreateLogger("Microsoft.EntityFrameworkCore.Tools");
      this.typeMapper = typeMapper;
      this.databaseModelFactory = databaseModelFactory;
      this.candidateNamingService = candidateNamingService;
    }

    protected ILogger Logger { get; private set; }

    public virtual IModel Create(string connectionString, TableSelectionSet tableSelectionSet)
    {
      DatabaseModel database = databaseModelFactory.Create(connectionString, tableSelectionSet ?? new TableSelectionSet());
      var model = new Model();
      var entities = new Dictionary<TableModel, EntityType>();
      var properties = new Dictionary<ColumnModel, Property>();
      foreach (TableModel table in database.Tables)
      {
        var entity = new EntityType { Name = candidateNamingService.GenerateCandidateIdentifier(table.Name) };
        entity.Annotations["Relational:TableName"] = table.Name;
        entity.Annotations["Relational:Schema"] = table.SchemaName;
        foreach (ColumnModel column in table.Columns.OrderBy(c => c.Ordinal))
        {
          RelationalTypeMapping mapping = column.DataType == null ? null : typeMapper.FindMapping(column.DataType);
          if (mapping == null)
          {
            Logger.LogWarning("Could not find type mapping for column '{0}.{1}' with data type '{2}'. Skipping column.", table.Name, column.Name, column.DataType);
            continue;
          }
          Type clrType = mapping.ClrType;
          if (column.IsNullable && clrType.IsValueType && Nullable.GetUnderlyingType(clrType) == null)
            clrType = typeof(Nullable<>).MakeGenericType(clrType);
          var property = new Property
          {
            Name = candidateNamingService.GenerateCandidateIdentifier(column.Name),
            ClrType = clrType,
            IsNullable = column.IsNullable,
            MaxLength = column.MaxLength,
            ValueGenerated = column.ValueGenerated ?? ValueGenerated.Never
          };
          property.Annotations["Relational:ColumnName"] = column.Name;
          property.Annotations["Relational:ColumnType"] = mapping.StoreType;
          entity.Properties.Add(property);
          properties[column] = property;
        }
        foreach (ColumnModel column in table.Columns.Where(c => c.PrimaryKeyOrdinal > 0).OrderBy(c => c.PrimaryKeyOrdinal))
          if (properties.ContainsKey(column))
            entity.PrimaryKey.Add(properties[column]);
        entities[table] = entity;
        model.EntityTypes.Add(entity);
      }
      foreach (TableModel table in database.Tables)
        foreach (ForeignKeyModel foreignKey in table.ForeignKeys)
        {
          var columns = foreignKey.Columns.OrderBy(c => c.Ordinal).ToList();
          if (columns.Any(c => c.Column == null || c.PrincipalColumn == null || !properties.ContainsKey(c.Column) || !properties.ContainsKey(c.PrincipalColumn)))
            continue;
          var key = new ForeignKey { PrincipalEntityType = entities[foreignKey.PrincipalTable] };
          key.Annotations["Relational:Name"] = foreignKey.Name;
          foreach (ForeignKeyColumnModel column in columns)
          {
            key.Properties.Add(properties[column.Column]);
            key.PrincipalKey.Add(properties[column.PrincipalColumn]);
          }
          entities[table].ForeignKeys.Add(key);
        }
      return model;
    }
  }
}
