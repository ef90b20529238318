/*
 * Holds a database object reference, made of catalog, owner, name and alias or a free-text
 * predicate in their place, along with an ordered list of such references. ObjectName builds its
 * text in ToString and compares by its four name parts, and every property setter calls the base
 * Changed() after storing the value. ObjectNameCollection creates items, can wrap each part in its
 * IdentifierQuoter's quote prefix and suffix, and adds them through CollectionBase's List.
 * Removals, including Clear, report the removed index to the ObjectNameOwner built in the
 * constructor.
 */
using System;
using System.Collections;

namespace Devart.Common
{
  #region ObjectName

  internal sealed class ObjectName : ObjectNameBase
  {
    #region Fields

    private string catalog;
    private string owner;
    private string name;
    private string alias;
    private string predicate;

    /// <summary>
    /// Writing these fields directly does not call Changed(), unlike going through the Prefix and
    /// Suffix setters.
    /// </summary>
    internal string prefix;
    internal string suffix;

    #endregion

    #region .ctor

    /// <summary>
    /// Only the name is set. Catalog, owner and alias are empty strings, so ToString yields just
    /// the table name.
    /// </summary>
    public ObjectName(string tableName)
      : this(String.Empty, String.Empty, tableName, String.Empty)
    {
    }

    public ObjectName(string owner, string name, string alias)
      : this(String.Empty, owner, name, alias, null, -1, -1)
    {
    }

    public ObjectName(string catalog, string owner, string name, string alias)
      : this(catalog, owner, name, alias, null, -1, -1)
    {
    }

    #endregion

    #region Properties & Fields

    /// <summary>
    /// Ordinal and Position live on the base. The public constructors pass -1 for both, and the
    /// collection indexer reads -1 as nothing to carry over.
    /// </summary>
    internal ObjectName(string catalog, string owner, string name, string alias, string predicate, int ordinal, int position)
    {
      this.catalog = catalog;
      this.owner = owner;
      this.name = name;
      this.alias = alias;
      this.predicate = predicate;
      this.Ordinal = ordinal;
      this.Position = position;
    }

    public string Catalog
    {
      get { return this.catalog; }
      set
      {
        this.catalog = value;
        Changed();
      }
    }

    public string Owner
    {
      get { return this.owner; }
      set
      {
        this.owner = value;
        Changed();
      }
    }

    public string Name
    {
      get { return this.name; }
      set
      {
        this.name = value;
        Changed();
      }
    }

    public string Alias
    {
      get { return this.alias; }
      set
      {
        this.alias = value;
        Changed();
      }
    }

    public string Predicate
    {
      get { return this.predicate; }
      set
      {
        this.predicate = value;
        // Any non-null predicate, even an empty string, clears catalog, owner and name but keeps
        // alias. Because Equals ignores the predicate, two such objects with the same alias are
        // equal whatever their predicate text.
        if (this.predicate != null)
        {
          this.catalog = null;
          this.name = this.owner = null;
        }
        Changed();
      }
    }

    public string Prefix
    {
      get { return this.prefix; }
      set
      {
        this.prefix = value;
        Changed();
      }
    }

    public string Suffix
    {
      get { return this.suffix; }
      set
      {
        this.suffix = value;
        Changed();
      }
    }

    #endregion

    #region Overrides

    public override string ToString()
    {
      // The alias text carries its own leading space and stays null when alias is empty, and
      // concatenating null adds nothing.
      string aliasText = StringUtil.IsEmpty(this.alias) ? null : " " + this.alias;
      string result = "";

      // A predicate replaces the qualified name. For example, predicate "(SELECT 1 FROM DUAL)"
      // with alias "T" gives "(SELECT 1 FROM DUAL) T".
      if (!StringUtil.IsEmpty(this.predicate))
      {
        result = this.predicate + aliasText;
        if (!StringUtil.IsEmpty(this.prefix))
        {
          result = this.prefix + " " + result + " " + this.suffix;
        }
        return result;
      }

      // Owner decides the qualification. Without an owner only the name is used, even if a catalog
      // is set. For example, catalog "C", owner "SCOTT", name "EMP" and alias "E" give
      // "C.SCOTT.EMP E", and with owner empty the result is "EMP E".
      result = StringUtil.IsEmpty(this.owner) ?
        this.name + aliasText :
        StringUtil.IsEmpty(this.catalog) ?
          this.owner + "." + this.name + aliasText :
          this.catalog + "." + this.owner + "." + this.name + aliasText;

      // Suffix is used only when prefix is non-empty. It is added after a space even when null, so
      // a null suffix leaves a trailing space.
      if (!StringUtil.IsEmpty(this.prefix))
      {
        result = this.prefix + " " + result + " " + this.suffix;
      }
      return result;
    }

    public override bool Equals(object o)
    {
      if (o == null || GetType() != o.GetType())
      {
        return false;
      }
      ObjectName other = (ObjectName)o;
      // Predicate, prefix, suffix, ordinal and position play no part in equality. String ==
      // compares by value, ordinally.
      return other.alias == this.alias &&
        other.name == this.name &&
        other.owner == this.owner &&
        other.catalog == this.catalog;
    }

    public override int GetHashCode()
    {
      // Null parts hash as empty strings. With XOR, parts holding swapped values give the same
      // hash, which is allowed.
      return (this.catalog ?? String.Empty).GetHashCode() ^ (this.owner ?? String.Empty).GetHashCode() ^ (this.name ?? String.Empty).GetHashCode() ^ (this.alias ?? String.Empty).GetHashCode();
    }

    #endregion
  }

  #endregion

  #region ObjectNameCollection

  [System.ComponentModel.ListBindable(false)]
  internal sealed class ObjectNameCollection : System.Collections.CollectionBase, System.Collections.IList, System.Collections.ICollection, System.Collections.IEnumerable
  {
    #region Fields

    private ObjectNameOwner commandInfoParserHelper;
    private IdentifierQuoter commandInfoCollectionHelper;

    internal ObjectNameCollection(IdentifierQuoter collectionHelper, string sql)
    {
      // The owner gets a back reference to this collection plus the SQL text, and OnRemove reports
      // through it.
      this.commandInfoParserHelper = new ObjectNameOwner(this, sql);
      this.commandInfoCollectionHelper = collectionHelper;
    }

    public ObjectName this[int index]
    {
      get { return (ObjectName)List[index]; }
      set
      {
        ObjectName info = (ObjectName)List[index];
        // A replaced item with an ordinal passes its Ordinal and Position to the new value, which
        // is then marked changed. An item with Ordinal -1 is replaced as is.
        if (info.Ordinal != -1)
        {
          value.Ordinal = info.Ordinal;
          value.Position = info.Position;
          value.Changed();
        }
        List[index] = value;
      }
    }

    #endregion

    #region Methods

    public ObjectName CreateItem(string tableName)
    {
      ObjectName info = new ObjectName(tableName);
      AppendItem(info);
      return info;
    }

    public ObjectName CreateItemQuoted(string tableName, bool useQuotes)
    {
      ObjectName info = (new ObjectName(useQuotes ? this.QuotedName(tableName) : tableName));
      AppendItem(info);
      return info;
    }

    public ObjectName CreateQualifiedItem(string owner, string name, string alias)
    {
      ObjectName info = new ObjectName(owner, name, alias);
      AppendItem(info);
      return info;
    }

    public ObjectName CreateQualifiedItemQuoted(string owner, string name, string alias, bool useQuotes)
    {
      // Every part is wrapped, including a null or empty alias. Such an alias becomes prefix plus
      // suffix, which is non-empty, so ToString prints it.
      ObjectName info = (new ObjectName(
        useQuotes ? this.QuotedName(owner) : owner,
        useQuotes ? this.QuotedName(name) : name,
        useQuotes ? this.QuotedName(alias) : alias));
      AppendItem(info);
      return info;
    }

    public ObjectName CreateFullItem(string catalog, string owner, string name, string alias)
    {
      ObjectName info = new ObjectName(catalog, owner, name, alias);
      AppendItem(info);
      return info;
    }

    public ObjectName CreateFullItemQuoted(string catalog, string owner, string name, string alias, bool useQuotes)
    {
      ObjectName info =
        (new ObjectName(
        useQuotes ? this.QuotedName(catalog) : catalog,
        useQuotes ? this.QuotedName(owner) : owner,
        useQuotes ? this.QuotedName(name) : name,
        useQuotes ? this.QuotedName(alias) : alias));
      AppendItem(info);
      return info;
    }

    /// <summary>
    /// Adding through List runs CollectionBase's validation and insert hooks. The return value is
    /// the new index.
    /// </summary>
    public int AppendItem(ObjectName value)
    {
      return List.Add(value);
    }

    public void InsertItem(int index, ObjectName value)
    {
      List.Insert(index, value);
    }

    public int IndexOfItem(ObjectName value)
    {
      // This relies on ObjectName.Equals, so a different instance with the same catalog, owner,
      // name and alias matches.
      return InnerList.IndexOf(value);
    }

    public bool ContainsItem(ObjectName value)
    {
      return List.Contains(value);
    }

    public void RemoveItem(ObjectName value)
    {
      // With no equal item the index is -1, and RemoveAt then throws ArgumentOutOfRangeException.
      RemoveAt(IndexOfItem(value));
    }

    #endregion

    #region Overrides

    protected override void OnRemove(int index, object value)
    {
      // CollectionBase calls OnRemove before taking the item out, so a Count of 1 means the last
      // item is leaving. In that case the owner's Source is told it changed.
      if (Count == 1)
      {
        GetOwner().Source.Changed();
      }
      GetOwner().NotifyCommandInfoRemove(index);
    }

    protected override void OnClear()
    {
      // Removing one item at a time runs OnRemove for each, so the owner gets one index-0 notice
      // per item.
      while(Count > 0)
      {
        this.RemoveAt(0);
      }
    }

    public void CopyItemsTo(ObjectName[] array, int index)
    {
      List.CopyTo(array, index);
    }

    internal void AppendRange(ICollection items)
    {
      // Items go straight into InnerList, so no CollectionBase hooks or type checks run.
      this.InnerList.AddRange(items);
    }

    #endregion

    private string QuotedName(string value)
    {
      // No escaping is applied: quote characters inside value stay as they are, and a null value
      // yields just prefix and suffix.
      return this.commandInfoCollectionHelper.QuotePrefix + value + this.commandInfoCollectionHelper.QuoteSuffix;
    }

    internal ObjectNameOwner GetOwner()
    {
      return this.commandInfoParserHelper;
    }
  }

  #endregion
}
