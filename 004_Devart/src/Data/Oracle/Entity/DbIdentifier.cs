/*
 * Name record that can only be built through the static factories. CreateName produces a plain
 * name with category "Name", and CreateSchemaName a schema name with category "SchemaName". The
 * one-argument factories pass -1 as the ordinal. The constructor and all setters are private, so
 * no code outside this class can change the values after a factory returns.
 */
namespace Devart.Data.Oracle.Entity
{
  internal class DbIdentifier
  {
    private string category;
    private string text;
    private bool isSchema;
    private int ordinal;

    private DbIdentifier()
    {
    }

    public static DbIdentifier CreateName(string text)
    {
      // -1 is the ordinal used when the caller gives none.
      return CreateName(text, -1);
    }

    public static DbIdentifier CreateName(string text, int ordinal)
    {
      DbIdentifier code = new DbIdentifier();
      code.SetIsSchema(false);
      code.SetCategory("Name");
      code.SetText(text);
      code.SetOrdinal(ordinal);
      
      return code;
    }

    public static DbIdentifier CreateSchemaName(string text)
    {
      return CreateSchemaName(text, -1);
    }

    public static DbIdentifier CreateSchemaName(string text, int ordinal)
    {
      DbIdentifier code = new DbIdentifier();
      code.SetIsSchema(true);
      code.SetCategory("SchemaName");
      code.SetText(text);
      code.SetOrdinal(ordinal);
      return code;
    }

    public string Category()
    {
      return category;
    }

    private void SetCategory(string value)
    {
      category = value;
    }

    public string Text()
    {
      return text;
    }

    private void SetText(string value)
    {
      text = value;
    }

    public bool IsSchema()
    {
      return isSchema;
    }

    private void SetIsSchema(bool value)
    {
      isSchema = value;
    }

    public int Ordinal()
    {
      return ordinal;
    }

    private void SetOrdinal(int value)
    {
      ordinal = value;
    }
  }
}
