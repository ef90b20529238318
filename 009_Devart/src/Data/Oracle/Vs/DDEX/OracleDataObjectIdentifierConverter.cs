/*
 * Converts Oracle object identifiers between dotted strings and arrays of parts for the Visual
 * Studio data tools. Package objects, stored procedures and stored functions get their own
 * handling: ConvertToArray reduces any name to an owner/name pair, taking the owner from the
 * connection's user ID when none is given, and ConvertToString joins such a pair back with dots.
 * All other types go to the base converter. The overridden hooks split strings at dots outside
 * double quotes, strip or add quotes, and decide quoting from a character rule plus a
 * reserved-word list that is read from the connection once and then cached.
 */
using System;
using Microsoft.VisualStudio.Data;
using Microsoft.VisualStudio.Data.AdoDotNet;

namespace Devart.Data.Oracle.Vs.DDEX
{
  class OracleDataObjectIdentifierConverter : AdoDotNetObjectIdentifierConverter
  {
    /// <summary>
    /// Null until the first quoting check fills it from the connection's "ReservedWords" source
    /// information.
    /// </summary>
    string[] _reservedWords;
    DataConnection _connection;

    public OracleDataObjectIdentifierConverter(DataConnection connection) : base(connection)
    {
      _connection = connection;
    }

    protected override string BuildString(string typeName, string[] identifierParts, bool forDisplay)
    {
      return base.BuildString(typeName, identifierParts, forDisplay);
    }

    public override string ConvertToString(string typeName, object[] identifier, DataObjectIdentifierFormat format)
    {
      string ret;

      // The name for these types may carry a package prefix; owner SCOTT and name "PKG.PROC" in
      // display format give SCOTT.PKG.PROC when no part needs quotes.
      if (typeName == "PackageObject" || typeName == "StoredProcedure" || typeName == "StoredFunction")
      {
        string owner = identifier[0] as string;
        string name = identifier[1] as string;

        owner = FormatPart(typeName, owner, ((format & DataObjectIdentifierFormat.FormatForDisplay) > 0));

        if (name == null)
          name = "";
        string[] parts = Devart.Data.Oracle.Design.OracleNameUtils.SplitByDot(name);

        parts[0] = FormatPart(typeName, parts[0], ((format & DataObjectIdentifierFormat.FormatForDisplay) > 0));
        if (parts.Length > 1)
          parts[1] = FormatPart(typeName, parts[1], ((format & DataObjectIdentifierFormat.FormatForDisplay) > 0));

        // Only the first two split parts are used, and a null owner becomes an empty string, so
        // the result then starts with a dot.
        if (parts.Length < 2)
          ret = owner + "." + parts[0];
        else
          ret = owner + "." + parts[0] + "." + parts[1];
      }
      else
        ret = base.ConvertToString(typeName, identifier, format);

      return ret;
    }

    protected override string[] SplitIntoParts(string typeName, string identifier)
    {
      if (typeName == null)
        throw new ArgumentNullException("typeName");

      string[] parts;

      int identifierLength = OracleDataObjectIdentifierResolver.GetIdentifierLength(typeName);
      // -1 means the resolver does not know the type.
      if (identifierLength == -1)
        throw new NotSupportedException();

      parts = new string[identifierLength];
      if (identifier != null)
      {
        int partsCount = 0;
        int start = 0;
        int iChar = 0;
        char quoteCharacter = '\0';

        // Dots inside double quotes do not split, and a doubled quote inside quoted text is
        // skipped as an escape; SCOTT."A.B" yields SCOTT and "A.B" with its quotes still on.
        while (iChar < identifier.Length)
        {
          if ((identifier[iChar] == '\"') && (quoteCharacter == '\0'))
            quoteCharacter = '\"';
          else if ((identifier[iChar] == '\"') && (quoteCharacter == '\"'))
          {
            if (iChar < identifier.Length - 1 && identifier[iChar + 1] == '\"')
              iChar++;
            else
              quoteCharacter = '\0';
          }
          else if ((identifier[iChar] == '.') && (quoteCharacter == '\0'))
          {
            // More dots than the type has parts is a format error.
            if (partsCount == parts.Length)
              throw new System.FormatException();
            parts[partsCount] = identifier.Substring(start, iChar - start);
            partsCount++;
            start = iChar + 1;
          }
          iChar++;
        }

        // An empty identifier leaves every part null.
        if (identifier.Length > 0)
        {
          if (partsCount == parts.Length)
            throw new System.FormatException();
          parts[partsCount] = identifier.Substring(start);
        }
      }

      // Counts trailing nulls so the filled parts can be shifted right; for length 3 and "EMP",
      // [EMP, null, null] becomes [null, null, EMP].
      int nullCount = 0;
      for (int i = parts.Length - 1; i >= 0; i--)
      {
        if (parts[i] != null)
          break;

        nullCount++;
      }

      {
        string[] oldParts = parts;
        parts = new string[oldParts.Length];
        Array.Copy(oldParts, 0, parts, nullCount, parts.Length - nullCount);
      }

      return parts;
    }

    public override object[] ConvertToArray(string typeName, string identifier)
    {
      object[] ret;

      if (typeName == "PackageObject" || typeName == "StoredProcedure" || typeName == "StoredFunction")
      {
        ret = new object[2];
        string[] parts = Devart.Data.Oracle.Design.OracleNameUtils.SplitByDot(identifier);
        for (int i = 0; i < parts.Length; i++)
          parts[i] = (string)UnformatPart(typeName, parts[i]);

        // With one part, the owner is the connection's user ID in upper case, or SYS under SysDba;
        // with no parts, the name is DBNull.
        if (parts.Length < 2)
        {
          OracleConnectionStringBuilder b = new OracleConnectionStringBuilder(_connection.DisplayConnectionString);
          string owner = b.UserId.ToUpper();
          if (b.ConnectMode == OracleConnectMode.SysDba)
            owner = "SYS";
          ret[0] = owner;
          if (parts.Length > 0)
            ret[1] = parts[0];
          else
            ret[1] = DBNull.Value;
        }
        else
        {
          ret[0] = parts[0];
          // A third part is joined to the second as package.member, and any later parts are
          // dropped.
          if (parts.Length == 2)
            ret[1] = parts[1];
          else
            ret[1] = parts[1] + "." + parts[2];
        }
      }
      else
        ret = base.ConvertToArray(typeName, identifier);

      return ret;
    }

    protected override object UnformatPart(string typeName, string identifierPart)
    {
      if (identifierPart == null)
        return null;

      string trimmed = identifierPart.Trim();

      // If the identifier part was quoted, the first and last character must be a quotation character.
      if (trimmed.StartsWith("\""))
      {
        if (!trimmed.EndsWith("\""))
          throw new System.FormatException();

        // Strips the outer quotes and undoes doubling, so "a""b" becomes a"b.
        return trimmed.Substring(1, trimmed.Length - 2).Replace("\"\"", "\"");
      }
      
      return trimmed;
    }

    protected override string FormatPart(string typeName, object identifierPart, bool withQuotes)
    {
      if (identifierPart == null)
        return string.Empty;

      // Quotes are added only when the caller asks for them, and embedded quotes are doubled.
      if (withQuotes && MustQuoteForDdex(identifierPart.ToString()))
        return "\"" + identifierPart.ToString().Replace("\"", "\"\"") + "\"";
      else
        return identifierPart.ToString();
    }

    /// <summary>
    /// True when the text would not survive unquoted as an upper-case Oracle name; "Emp" is quoted
    /// because of 'm', and "EMP" only if it is a reserved word.
    /// </summary>
    private bool MustQuoteForDdex(string s)
    {
      if (s.Length == 0)
        return false;

      // First char must quote if not Letter
      if (!char.IsLetter(s[0]))
        return true;

      // Next chars must quote if not upper-case Letter, Number, _, # or $
      for (int i = 1; i < s.Length; i++)
      {
        char c = s[i];
        if (c >= '0' && c <= '9' ||
          c >= 'A' && c <= 'Z' ||
          c == '_' || c == '#' || c == '$')
        {
        }
        else
          return true;
      }

      // The list is split on commas and compared ignoring case.
      if (_reservedWords == null)
        _reservedWords = _connection.SourceInformation["ReservedWords"].ToString().Split(',');

      foreach (string reservedWord in _reservedWords)
      {
        if (s.Equals(reservedWord, StringComparison.InvariantCultureIgnoreCase))
          return true;
      }

      return false;
    }
  }
}
