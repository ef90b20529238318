/*
 * A mutable set of five schema-generation switches, each with a plain getter and setter and no
 * checks.
 */
namespace Devart.Common.Entity
{
  internal class SchemaFlags
  {
    private bool _quotedIdentifiers;
    private bool _generateDefaultNames;
    private bool _implicitCasts;
    private bool _skipSchemaCheck;
    private bool _preserveCase;

    /// <summary>
    /// Defaults: default-name generation and implicit casts are on; quoted identifiers, case
    /// preservation and the schema check skip are off.
    /// </summary>
    public SchemaFlags()
    {
      SetQuotedIdentifiers(false);
      SetGenerateDefaultNames(true);
      SetImplicitCasts(true);
      SetPreserveCase(false);
      SetSkipSchemaCheck(false);
    }

    public bool GetQuotedIdentifiers()
    {
      return _quotedIdentifiers;
    }

    public void SetQuotedIdentifiers(bool value)
    {
      _quotedIdentifiers = value;
    }

    public bool GetGenerateDefaultNames()
    {
      return _generateDefaultNames;
    }

    public void SetGenerateDefaultNames(bool value)
    {
      _generateDefaultNames = value;
    }

    public bool GetImplicitCasts()
    {
      return _implicitCasts;
    }

    public void SetImplicitCasts(bool value)
    {
      _implicitCasts = value;
    }

    public bool GetSkipSchemaCheck()
    {
      return _skipSchemaCheck;
    }

    public void SetSkipSchemaCheck(bool value)
    {
      _skipSchemaCheck = value;
    }

    public bool GetPreserveCase()
    {
      return _preserveCase;
    }

    public void SetPreserveCase(bool value)
    {
      _preserveCase = value;
    }
  }
}
