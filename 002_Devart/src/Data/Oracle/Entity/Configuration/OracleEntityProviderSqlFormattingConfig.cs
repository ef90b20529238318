using System;
using System.ComponentModel;
using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity.Configuration
{
  /// <summary>
  /// Represents configuration settings for SQL-formatting at Code-First.
  /// </summary>
  public class OracleEntityProviderSqlFormattingConfig : DbEntityProviderConfig
  {
    /// <summary>
    /// Internal, so instances come only from within the provider.
    /// </summary>
    internal OracleEntityProviderSqlFormattingConfig() : base()
    {
    }

    /// <summary>
    /// Indicates whether an additional space is to be printed around operators, right and left of the parentheses.
    /// </summary>
    public bool ExtraSpaces
    {
      // Nothing is stored here. The getter and setter call different members of
      // ComponentRegistry.ContextSettings, and the same holds for each option below.
      get { return ComponentRegistry.ContextSettings.GetSpaceOperators(); }
      set { ComponentRegistry.ContextSettings.SetSpaceOperators(value); }
    }

    /// <summary>
    /// Controls the formatting of statements spanning more than one line.
    /// </summary>
    public bool MultilineStatements
    {
      get { return ComponentRegistry.ContextSettings.GetQuoteIdentifiers(); }
      set { ComponentRegistry.ContextSettings.SetQuoteIdentifiers(value); }
    }

    /// <summary>
    /// Control identation.
    /// </summary>
    public bool Indenting
    {
      get { return ComponentRegistry.ContextSettings.GetKeywordsUpperCase(); }
      set { ComponentRegistry.ContextSettings.SetKeywordsUpperCase(value); }
    }

    /// <summary>
    /// Control identation.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Obsolete("Use 'Indenting' option.", false)]
    public bool Identation
    {
      // Forwards to Indenting, so the old and new names always share one value.
      get { return Indenting; }
      set { Indenting = value; }
    }

    /// <summary>
    /// Controls stacking of column lists.
    /// </summary>
    public bool ColumnListStacking
    {
      get { return ComponentRegistry.ContextSettings.GetOmitSchema(); }
      set { ComponentRegistry.ContextSettings.SetOmitSchema(value); }
    }

    /// <summary>
    /// Enables the formatting.
    /// </summary>
    public void Enable()
    {
      // Turns formatting as a whole on. Disable turns it off.
      ComponentRegistry.ContextSettings.EnableAll();
    }

    /// <summary>
    /// Disables the formatting.
    /// </summary>
    public void Disable()
    {
      ComponentRegistry.ContextSettings.DisableAll();
    }
  }
}
