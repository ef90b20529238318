/*
 * Keeps five independent boolean switches for code-first script naming and output, each behind a
 * Get/Set pair with no validation and no coupling between them. The code-first config's forwarding
 * properties call methods with these same names on ComponentRegistry.CodeFirstOptions.
 */
namespace Devart.Common.Entity
{
  internal class ScriptOptions
  {
    private bool disableIndexQuoting;
    private bool removeSchemaFromDefaultConstraintName;
    private bool addTableNameInDefaultIndexName;
    private bool truncateLongDefaultNames;
    private bool emitDefaults;

    /// <summary>
    /// Defaults: only RemoveSchemaFromDefaultConstraintName and AddTableNameInDefaultIndexName
    /// start as true; the other options start as false.
    /// </summary>
    public ScriptOptions()
    {
      // Every field is written explicitly, including the false ones, which a new bool field would
      // already hold.
      SetDisableIndexQuoting(false);
      SetRemoveSchemaFromDefaultConstraintName(true);
      SetAddTableNameInDefaultIndexName(true);
      SetEmitDefaults(false);
      SetTruncateLongDefaultNames(false);
    }

    public bool GetDisableIndexQuoting()
    {
      return disableIndexQuoting;
    }

    public void SetDisableIndexQuoting(bool value)
    {
      disableIndexQuoting = value;
    }

    public bool GetRemoveSchemaFromDefaultConstraintName()
    {
      return removeSchemaFromDefaultConstraintName;
    }

    public void SetRemoveSchemaFromDefaultConstraintName(bool value)
    {
      removeSchemaFromDefaultConstraintName = value;
    }

    public bool GetAddTableNameInDefaultIndexName()
    {
      return addTableNameInDefaultIndexName;
    }

    public void SetAddTableNameInDefaultIndexName(bool value)
    {
      addTableNameInDefaultIndexName = value;
    }

    public bool GetTruncateLongDefaultNames()
    {
      return truncateLongDefaultNames;
    }

    public void SetTruncateLongDefaultNames(bool value)
    {
      truncateLongDefaultNames = value;
    }

    public bool GetEmitDefaults()
    {
      return emitDefaults;
    }

    public void SetEmitDefaults(bool value)
    {
      emitDefaults = value;
    }
  }
}
