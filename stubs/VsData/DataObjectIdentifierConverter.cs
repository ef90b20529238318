// Stands for Visual Studio's DDEX identifier services (Microsoft.VisualStudio.Data and .AdoDotNet):
// converting object identifiers between part arrays and strings, resolving and comparing them.
using System;
using System.Collections;

namespace Microsoft.VisualStudio.Data
{
  [Flags]
  public enum DataObjectIdentifierFormat
  {
    None = 0,
    WithQuotes = 1,
    FormatForDisplay = 2
  }

  public abstract class DataObjectIdentifierConverter
  {
    public abstract string ConvertToString(string typeName, object[] identifier, DataObjectIdentifierFormat format);

    public abstract object[] ConvertToArray(string typeName, string identifier);
  }

  public abstract class DataObjectIdentifierResolver
  {
    /// <summary>The identifier with its missing leading parts filled in.</summary>
    public abstract object[] ExpandIdentifier(string typeName, object[] partialIdentifier);
  }

  /// <summary>Compares one part of an object's identifier with a value, ordinally.</summary>
  public class DataObjectItemComparer
  {
    public virtual int Compare(string typeName, object[] identifier, int identifierPart, object value)
    {
      object part = identifier == null || identifierPart >= identifier.Length ? null : identifier[identifierPart];
      if (part == null || part is DBNull)
        return value == null || value is DBNull ? 0 : -1;
      if (value == null || value is DBNull)
        return 1;
      if (part is string && value is string)
        return string.CompareOrdinal((string)part, (string)value);
      return Comparer.Default.Compare(part, value);
    }
  }

  public abstract class DataObjectConceptMapper
  {
    public abstract object MapValuesToConcept(string typeName, string conceptName, object[] values);
  }
}

namespace Microsoft.VisualStudio.Data.AdoDotNet
{
  /// <summary>
  /// Parts joined by dots; the source's quote characters are put around a part when asked and
  /// taken off when parsing.
  /// </summary>
  public class AdoDotNetObjectIdentifierConverter : DataObjectIdentifierConverter
  {
    private readonly DataConnection connection;

    public AdoDotNetObjectIdentifierConverter(DataConnection connection)
    {
      this.connection = connection;
    }

    public override string ConvertToString(string typeName, object[] identifier, DataObjectIdentifierFormat format)
    {
      if (identifier == null)
        return null;
      bool withQuotes = (format & (DataObjectIdentifierFormat.WithQuotes | DataObjectIdentifierFormat.FormatForDisplay)) != 0;
      string[] parts = new string[identifier.Length];
      for (int i = 0; i < identifier.Length; i++)
        parts[i] = identifier[i] == null || identifier[i] is DBNull ? null : FormatPart(typeName, identifier[i], withQuotes);
      return BuildString(typeName, parts, (format & DataObjectIdentifierFormat.FormatForDisplay) != 0);
    }

    public override object[] ConvertToArray(string typeName, string identifier)
    {
      string[] parts = SplitIntoParts(typeName, identifier);
      object[] result = new object[parts.Length];
      for (int i = 0; i < parts.Length; i++)
        result[i] = UnformatPart(typeName, parts[i]);
      return result;
    }

    protected virtual string BuildString(string typeName, string[] identifierParts, bool forDisplay)
    {
      string separator = Quote("ServerSeparator", ".");
      string result = null;
      foreach (string part in identifierParts)
        if (!string.IsNullOrEmpty(part))
          result = result == null ? part : result + separator + part;
      return result ?? string.Empty;
    }

    protected virtual string[] SplitIntoParts(string typeName, string identifier)
    {
      return identifier == null ? new string[0] : identifier.Split('.');
    }

    protected virtual string FormatPart(string typeName, object identifierPart, bool withQuotes)
    {
      if (identifierPart == null)
        return null;
      string text = identifierPart.ToString();
      if (!withQuotes)
        return text;
      string open = Quote("IdentifierOpenQuote", "\""), close = Quote("IdentifierCloseQuote", "\"");
      return open + text.Replace(close, close + close) + close;
    }

    protected virtual object UnformatPart(string typeName, string identifierPart)
    {
      if (identifierPart == null)
        return null;
      string open = Quote("IdentifierOpenQuote", "\""), close = Quote("IdentifierCloseQuote", "\"");
      string text = identifierPart.Trim();
      if (text.Length >= open.Length + close.Length && text.StartsWith(open) && text.EndsWith(close))
        return text.Substring(open.Length, text.Length - open.Length - close.Length).Replace(close + close, close);
      return text;
    }

    private string Quote(string property, string defaultValue)
    {
      object value = connection == null ? null : connection.SourceInformation[property];
      return value as string ?? defaultValue;
    }
  }
}
