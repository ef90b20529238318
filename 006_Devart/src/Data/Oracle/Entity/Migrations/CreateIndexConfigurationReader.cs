/*
 * Builds an OracleCreateIndexConfiguration from a migration operation's anonymous arguments. A new
 * configuration supplies the starting values. If the operation has no anonymous arguments, it is
 * returned untouched. Otherwise each setting is looked up by name, with its current value passed
 * as the fallback. CtxIndexType goes through a private helper that checks a prefixed name before
 * the plain one.
 */
namespace Devart.Data.Oracle.Entity.Migrations
{
  using System;
  using System.Data.Entity.Migrations.Model;

  using Devart.Common.Entity.Migrations;

  internal static class CreateIndexConfigurationReader
  {
    internal static OracleCreateIndexConfiguration ReadCreateIndexConfiguration(this MigrationOperation operation)
    {
      var configuration = new OracleCreateIndexConfiguration();
      if (!operation.HasAnonymousArguments())
        return configuration;

      // Because prefix is null, GetDescriptorCtxIndexTypeValue skips its prefixed branch and
      // checks only the plain "CtxIndexType" argument.
      string prefix = null;
      configuration.IsBitmap = operation.GetPrefixedBool(prefix, "IsBitmap", configuration.IsBitmap);
      configuration.Reversed = operation.GetPrefixedBool(prefix, "Reversed", configuration.Reversed);
      configuration.Unsorted = operation.GetPrefixedBool(prefix, "Unsorted", configuration.Unsorted);
      configuration.Unlogged = operation.GetPrefixedBool(prefix, "Unlogged", configuration.Unlogged);
      configuration.Expression = operation.GetPrefixedString(prefix, "Expression", configuration.Expression);
      configuration.Tablespace = operation.GetPrefixedString(prefix, "Tablespace", configuration.Tablespace);

      configuration.CtxIndexType = operation.GetDescriptorCtxIndexTypeValue(prefix, configuration.CtxIndexType);
      configuration.CtxIndexSet = operation.GetPrefixedString(prefix, "CtxIndexSet", configuration.CtxIndexSet);
      configuration.CtxIndexSetColumns = operation.GetPrefixedString(prefix, "CtxIndexSetColumns", configuration.CtxIndexSetColumns);
      configuration.CtxParameters = operation.GetPrefixedString(prefix, "CtxParameters", configuration.CtxParameters);

      return configuration;
    }

    /// <summary>
    /// Prefers prefix + "CtxIndexType" when prefix is non-empty; for example, prefix "Idx" checks
    /// "IdxCtxIndexType" before "CtxIndexType". If neither argument exists, defaultValue comes
    /// back. A found value is cast to CtxIndexType, so it must unbox to that enum.
    /// </summary>
    private static CtxIndexType GetDescriptorCtxIndexTypeValue(this MigrationOperation operation, string prefix, CtxIndexType defaultValue)
    {
      if (!String.IsNullOrEmpty(prefix))
      {
        string name = prefix + "CtxIndexType";
        if (operation.HasArgument(name))
          return (CtxIndexType)operation.GetValue(name);
      }

      if (operation.HasArgument("CtxIndexType"))
        return (CtxIndexType)operation.GetValue("CtxIndexType");

      return defaultValue;
    }
  }
}
