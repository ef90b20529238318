namespace Devart.Common.Entity
{
  internal class ScriptOptions
  {
    private bool dropIfExists;
    private bool includeSchema;
    private bool quoteIdentifiers;
    private bool includeComments;
    private bool emitDefaults;

    /// <summary>
    /// Defaults: only schema inclusion and identifier quoting start as true; the other options
    /// start as false.
    /// </summary>
    public ScriptOptions()
    {
      SetDropIfExists(false);
      SetIncludeSchema(true);
      SetQuoteIdentifiers(true);
      SetEmitDefaults(false);
      SetIncludeComments(false);
    }

    public bool GetDropIfExists()
    {
      return dropIfExists;
    }

    public void SetDropIfExists(bool value)
    {
      dropIfExists = value;
    }

    public bool GetIncludeSchema()
    {
      return includeSchema;
    }

    public void SetIncludeSchema(bool value)
    {
      includeSchema = value;
    }

    public bool GetQuoteIdentifiers()
    {
      return quoteIdentifiers;
    }

    public void SetQuoteIdentifiers(bool value)
    {
      quoteIdentifiers = value;
    }

    public bool GetIncludeComments()
    {
      return includeComments;
    }

    public void SetIncludeComments(bool value)
    {
      includeComments = value;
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
