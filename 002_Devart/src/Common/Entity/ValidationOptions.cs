/*
 * Holds a dialect's capability flags and its maximum identifier length for each object kind, as a
 * mutable set of getters and setters. The base constructor writes a default for every value.
 * Because it runs before a subclass constructor, a dialect such as OracleOptions overrides only
 * what differs. SchemaValidator reads the table, column, key, index, sequence and trigger lengths
 * from an instance when deciding whether a name is too long.
 */
namespace Devart.Common.Entity
{
  internal abstract class ValidationOptions
  {
    /// <summary>
    /// Capability flags. The constructor turns on foreign keys, triggers, indexes, synonyms,
    /// comments and unique keys, and leaves the rest off.
    /// </summary>
    private bool _caseSensitive;
    private bool _quotedIdentifiers;
    private bool _schemaPrefix;
    private bool _supportsForeignKeys;
    private bool _supportsTriggers;
    private bool _supportsIndexes;
    private bool _supportsPartitions;
    private bool _allowsEmptyNames;
    private bool _supportsSynonyms;
    private bool _supportsComments;
    private bool _supportsUniqueKeys;
    private bool _supportsCheckConstraints;
    private bool _supportsDefaults;

    /// <summary>
    /// Maximum identifier lengths. SchemaValidator compares against them with &lt;=, so a name
    /// exactly this long passes; e.g. a limit of 30 allows 30 characters and rejects 31.
    /// </summary>
    private int _schemaNameLength;
    private int _tableNameLength;
    private int _columnNameLength;
    private int _keyNameLength;
    private int _indexNameLength;
    private int _sequenceNameLength;
    private int _triggerNameLength;
    private int _referenceNameLength;

    /// <summary>
    /// Subclass constructors run after this one, so any value they set replaces the default written
    /// here.
    /// </summary>
    protected ValidationOptions()
    {
      SetCaseSensitive(false);
      SetQuotedIdentifiers(false);
      SetSchemaPrefix(false);
      SetSupportsForeignKeys(true);
      SetSupportsTriggers(true);
      SetSupportsIndexes(true);
      SetSupportsPartitions(false);
      SetAllowsEmptyNames(false);
      SetSupportsSynonyms(true);
      SetSupportsComments(true);
      SetSupportsUniqueKeys(true);
      SetSupportsCheckConstraints(false);
      SetSupportsDefaults(false);

      // Every length starts at -1. SchemaValidator rejects any non-empty name longer than the
      // limit, so until real limits are set, every non-empty name fails validation.
      SetAllNameLengths(-1);
    }

    public bool IsCaseSensitive()
    {
      return _caseSensitive;
    }

    public void SetCaseSensitive(bool value)
    {
      _caseSensitive = value;
    }

    public bool IsQuotedIdentifiers()
    {
      return _quotedIdentifiers;
    }

    public void SetQuotedIdentifiers(bool value)
    {
      _quotedIdentifiers = value;
    }

    public bool UsesSchemaPrefix()
    {
      return _schemaPrefix;
    }

    public void SetSchemaPrefix(bool value)
    {
      _schemaPrefix = value;
    }

    public bool SupportsForeignKeys()
    {
      return _supportsForeignKeys;
    }

    public void SetSupportsForeignKeys(bool value)
    {
      _supportsForeignKeys = value;
    }

    public bool SupportsTriggers()
    {
      return _supportsTriggers;
    }

    public void SetSupportsTriggers(bool value)
    {
      _supportsTriggers = value;
    }

    public bool SupportsIndexes()
    {
      return _supportsIndexes;
    }

    public void SetSupportsIndexes(bool value)
    {
      _supportsIndexes = value;
    }

    public bool SupportsPartitions()
    {
      return _supportsPartitions;
    }

    public void SetSupportsPartitions(bool value)
    {
      _supportsPartitions = value;
    }

    public bool AllowsEmptyNames()
    {
      return _allowsEmptyNames;
    }

    public void SetAllowsEmptyNames(bool value)
    {
      _allowsEmptyNames = value;
    }

    public bool SupportsSynonyms()
    {
      return _supportsSynonyms;
    }

    public void SetSupportsSynonyms(bool value)
    {
      _supportsSynonyms = value;
    }

    public bool SupportsComments()
    {
      return _supportsComments;
    }

    public void SetSupportsComments(bool value)
    {
      _supportsComments = value;
    }

    public bool SupportsUniqueKeys()
    {
      return _supportsUniqueKeys;
    }

    public void SetSupportsUniqueKeys(bool value)
    {
      _supportsUniqueKeys = value;
    }

    public bool SupportsCheckConstraints()
    {
      return _supportsCheckConstraints;
    }

    public void SetSupportsCheckConstraints(bool value)
    {
      _supportsCheckConstraints = value;
    }

    public bool SupportsDefaults()
    {
      return _supportsDefaults;
    }

    public void SetSupportsDefaults(bool value)
    {
      _supportsDefaults = value;
    }

    /// <summary>
    /// The schema and reference lengths are stored and set along with the rest, but SchemaValidator
    /// does not consult them.
    /// </summary>
    public int GetSchemaNameLength()
    {
      return _schemaNameLength;
    }

    public void SetSchemaNameLength(int value)
    {
      _schemaNameLength = value;
    }

    public int GetTableNameLength()
    {
      return _tableNameLength;
    }

    public void SetTableNameLength(int value)
    {
      _tableNameLength = value;
    }

    public int GetColumnNameLength()
    {
      return _columnNameLength;
    }

    public void SetColumnNameLength(int value)
    {
      _columnNameLength = value;
    }

    public int GetKeyNameLength()
    {
      return _keyNameLength;
    }

    public void SetKeyNameLength(int value)
    {
      _keyNameLength = value;
    }

    public int GetIndexNameLength()
    {
      return _indexNameLength;
    }

    public void SetIndexNameLength(int value)
    {
      _indexNameLength = value;
    }

    public int GetSequenceNameLength()
    {
      return _sequenceNameLength;
    }

    public void SetSequenceNameLength(int value)
    {
      _sequenceNameLength = value;
    }

    public int GetTriggerNameLength()
    {
      return _triggerNameLength;
    }

    public void SetTriggerNameLength(int value)
    {
      _triggerNameLength = value;
    }

    public int GetReferenceNameLength()
    {
      return _referenceNameLength;
    }

    public void SetReferenceNameLength(int value)
    {
      _referenceNameLength = value;
    }

    /// <summary>
    /// Writes the same limit to all eight length fields. It is protected, so only subclasses can
    /// set them all at once, while each public setter can still change one afterwards, e.g.
    /// SetAllNameLengths(30) then SetIndexNameLength(64).
    /// </summary>
    protected void SetAllNameLengths(int value)
    {
      SetSchemaNameLength(value);
      SetTableNameLength(value);
      SetColumnNameLength(value);
      SetKeyNameLength(value);
      SetIndexNameLength(value);
      SetSequenceNameLength(value);
      SetTriggerNameLength(value);
      SetReferenceNameLength(value);
    }
  }
}
