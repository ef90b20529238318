/*
 * Binds SQL formatting attributes to the SqlSyntaxOptions in ComponentRegistry.ContextSettings.
 * The constructor copies its current values in, and PostDeserialize copies the loaded values back.
 * Indenting can also be set through the Identation attribute, which has its own entry and is
 * folded into Indenting before the values go out.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Data.Common;

namespace Devart.Common.Entity
{
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class EntityProviderSqlFormattingConfigurationSection : ConfigurationElement
  {
    public EntityProviderSqlFormattingConfigurationSection()
    {
      Assign(ComponentRegistry.ContextSettings, this);
    }

    /// <summary>
    /// The ValueOrigin check lets only an Identation attribute actually present in the loaded
    /// element override Indenting; an absent one leaves Indenting as read.
    /// </summary>
    protected override void PostDeserialize()
    {
      // The deserializer keeps Identation in its own entry and does not call its setter.
      if (ElementInformation.Properties["Identation"].ValueOrigin == PropertyValueOrigin.SetHere)
        Indenting = (bool)base["Identation"];
      // Must follow the Identation copy so a value given only as Identation still reaches the
      // options. For example, Identation="true" with no Indenting sets Indenting to true, and then
      // SetKeywordsUpperCase(true) is called.
      Assign(this, ComponentRegistry.ContextSettings);
    }

    private static void Assign(EntityProviderSqlFormattingConfigurationSection source, SqlSyntaxOptions target)
    {
      // The mapping is ColumnListStacking to SetOmitSchema, ExtraSpaces to SetSpaceOperators,
      // Indenting to SetKeywordsUpperCase and MultilineStatements to SetQuoteIdentifiers; the
      // reverse Assign reads the matching getters.
      target.SetOmitSchema(source.ColumnListStacking);
      target.SetSpaceOperators(source.ExtraSpaces);
      target.SetKeywordsUpperCase(source.Indenting);
      target.SetQuoteIdentifiers(source.MultilineStatements);
    }

    private static void Assign(SqlSyntaxOptions source, EntityProviderSqlFormattingConfigurationSection target)
    {
      target.ColumnListStacking = source.GetOmitSchema();
      target.ExtraSpaces = source.GetSpaceOperators();
      target.Indenting = source.GetKeywordsUpperCase();
      target.MultilineStatements = source.GetQuoteIdentifiers();
    }

    [ConfigurationProperty("ExtraSpaces")]
    public bool ExtraSpaces
    {
      get { return (bool)base["ExtraSpaces"]; }
      set { base["ExtraSpaces"] = value; }
    }

    [ConfigurationProperty("MultilineStatements")]
    public bool MultilineStatements
    {
      get { return (bool)base["MultilineStatements"]; }
      set { base["MultilineStatements"] = value; }
    }

    [ConfigurationProperty("Indenting")]
    public bool Indenting
    {
      get { return (bool)base["Indenting"]; }
      set { base["Indenting"] = value; }
    }

    /// <summary>
    /// Identation keeps an older attribute spelling working. In code it reads and writes Indenting;
    /// from a file PostDeserialize copies it into Indenting, so there it wins over Indenting.
    /// </summary>
    [ConfigurationProperty("Identation")]
    [Obsolete("Use 'Indenting' option.")]
    public bool Identation
    {
      get { return Indenting; }
      set { Indenting = value; }
    }

    [ConfigurationProperty("ColumnListStacking")]
    public bool ColumnListStacking
    {
      get { return (bool)base["ColumnListStacking"]; }
      set { base["ColumnListStacking"] = value; }
    }
  }
}
