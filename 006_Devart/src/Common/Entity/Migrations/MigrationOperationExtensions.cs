namespace Devart.Common.Entity.Migrations
{
  using System;
  using System.Collections.Generic;
  using System.Data.Entity.Migrations.Model;

  /// <summary>
  /// Holds operation helpers methods
  /// </summary>
  internal static class MigrationOperationExtensions
  {
    /// <summary>
    /// Gets kind of given operation
    /// </summary>
    /// <param name="operation">Migration operation</param>
    /// <returns>Operation kind</returns>
    public static OperationKind GetOperationKind(this MigrationOperation operation)
    {
      // Maps the runtime type name to the enum member of the same name; Enum.Parse throws
      // ArgumentException for an unknown name.
      return (OperationKind)Enum.Parse(typeof(OperationKind), operation.GetType().Name);
    }

    /// <summary>
    /// Determines is given operation has configguration arguments defined
    /// </summary>
    /// <param name="operation">Migration operation</param>
    /// <returns>True is any configguration argument is defined. False is not.</returns>
    public static bool HasAnonymousArguments(this MigrationOperation operation)
    {
      // A null dictionary counts as having no arguments, so callers can skip the other helpers,
      // which do not check for null.
      if (operation.AnonymousArguments == null)
        return false;

      return operation.AnonymousArguments.Count > 0;
    }
    
    /// <summary>
    /// Determines is given configuration argument defined in given migration operation
    /// </summary>
    /// <param name="operation">Migration operation</param>
    /// <param name="optionName">Name of configuration argument</param>
    /// <returns>True is configuration argument with given name is defined in operation. False if not.</returns>
    public static bool HasArgument(this MigrationOperation operation, string optionName)
    {
      // Throws if AnonymousArguments is null; callers check HasAnonymousArguments first.
      return operation.AnonymousArguments.ContainsKey(optionName);
    }
    
    /// <summary>
    /// If operation argument defined for given column name returns it otherwise returns default value
    /// </summary>
    /// <param name="operation">Migration operation</param>
    /// <param name="columnName">Name of column</param>
    /// <param name="optionName">Name of configuration argument</param>
    /// <param name="defaultValue">Default value</param>
    /// <returns>Value for configuration argument defined in operation for column with given name. Or default value otherwise</returns>
    /// <remarks>Column specific configuration arguments are arguments which name consists of column name and option name</remarks>
    /// <example>
    /// If operation has configuration argument with name "ColumnNameOptionName" with value true and 
    /// methods is called as GetPrefixedBool("ColumnName", "OptionName", false) true value will be returned
    /// </example>
    public static bool GetPrefixedBool(this MigrationOperation operation, string columnName, string optionName, bool defaultValue)
    {
      // A null or empty column name skips the column-specific lookup and goes straight to the
      // plain option name.
      if (!string.IsNullOrEmpty(columnName))
      {
        // For example column "Name" with option "Check" looks up "NameCheck" first, then falls
        // back to "Check".
        string arg = columnName + optionName;
        if (HasArgument(operation, arg))
          return (bool)GetValue(operation, arg);
      }

      return GetBool(operation, optionName, defaultValue);
    }

    /// <summary>
    /// If operation argument defined returns it otherwise returns default value
    /// </summary>
    /// <param name="operation">Migration operation</param>
    /// <param name="optionName">Name of configuration argument</param>
    /// <param name="defaultValue">Default value</param>
    /// <returns>Value for configuration argument defined in operation. Or default value otherwise</returns>
    public static bool GetBool(this MigrationOperation operation, string optionName, bool defaultValue)
    {
      if (!HasArgument(operation, optionName))
        return defaultValue;

      return (bool)GetValue(operation, optionName);
    }
    
    /// <summary>
    /// If operation argument defined returns it otherwise returns default value
    /// </summary>
    /// <param name="operation">Migration operation</param>
    /// <param name="optionName">Name of configuration argument</param>
    /// <param name="defaultValue">Default value</param>
    /// <returns>Value for configuration argument defined in operation. Or default value otherwise</returns>
    public static bool? GetNullableBool(this MigrationOperation operation, string optionName, bool? defaultValue)
    {
      if (!HasArgument(operation, optionName))
        return defaultValue;

      // Unlike GetBool, a stored null is returned as null rather than throwing.
      return (bool?)GetValue(operation, optionName);
    }

    /// <summary>
    /// If operation argument defined for given column name returns it otherwise returns default value
    /// </summary>
    /// <param name="operation">Migration operation</param>
    /// <param name="columnName">Name of column</param>
    /// <param name="optionName">Name of configuration argument</param>
    /// <param name="defaultValue">Default value</param>
    /// <returns>Value for configuration argument defined in operation for column with given name. Or default value otherwise</returns>
    /// <remarks>Column specific configuration arguments are arguments which name consists of column name and option name</remarks>
    /// <example>
    /// If operation has configuration argument with name "ColumnNameOptionName" with value "OptionValue" and 
    /// methods is called as GetPrefixedString("ColumnName", "OptionName", "DefaultValue") "OptionValue" value will be returned
    /// </example>
    public static string GetPrefixedString(this MigrationOperation operation, string columnName, string optionName, string defaultValue)
    {
      if (!string.IsNullOrEmpty(columnName))
      {
        string arg = columnName + optionName;
        if (HasArgument(operation, arg))
          return (string)GetValue(operation, arg);
      }

      return GetString(operation, optionName, defaultValue);
    }

    /// <summary>
    /// If operation argument defined returns it otherwise returns default value
    /// </summary>
    /// <param name="operation">Migration operation</param>
    /// <param name="optionName">Name of configuration argument</param>
    /// <param name="defaultValue">Default value</param>
    /// <returns>Value for configuration argument defined in operation. Or default value otherwise</returns>
    public static string GetString(this MigrationOperation operation, string optionName, string defaultValue)
    {
      if (!HasArgument(operation, optionName))
        return defaultValue;

      // A stored null is returned as null; a non-string value throws InvalidCastException.
      return (string)GetValue(operation, optionName);
    }

    /// <summary>
    /// If operation argument defined returns it otherwise returns default value
    /// </summary>
    /// <param name="operation">Migration operation</param>
    /// <param name="optionName">Name of configuration argument</param>
    /// <param name="defaultValue">Default value</param>
    /// <returns>Value for configuration argument defined in operation. Or default value otherwise</returns>
    public static IEnumerable<string> GetStringList(this MigrationOperation operation, string optionName, IEnumerable<string> defaultValue)
    {
      if (!HasArgument(operation, optionName))
        return defaultValue;

      // The value must implement IEnumerable<string>; it is returned as is, without copying.
      return (IEnumerable<string>)GetValue(operation, optionName);
    }

    /// <summary>
    /// If operation argument defined returns it otherwise returns default value
    /// </summary>
    /// <param name="operation">Migration operation</param>
    /// <param name="optionName">Name of configuration argument</param>
    /// <param name="defaultValue">Default value</param>
    /// <returns>Value for configuration argument defined in operation. Or default value otherwise</returns>
    public static int GetInt(this MigrationOperation operation, string optionName, int defaultValue)
    {
      if (!HasArgument(operation, optionName))
        return defaultValue;

      // Requires a boxed int exactly; a boxed long or short throws even when the number fits.
      return (int)GetValue(operation, optionName);
    }
    
    /// <summary>
    /// Returns value for configuration argument defined in operation
    /// </summary>
    /// <param name="operation">Migration operation</param>
    /// <param name="optionName">Configuration argument name</param>
    /// <returns>Configuration argument value defined in operation</returns>
    public static object GetValue(this MigrationOperation operation, string optionName)
    {
      // The indexer throws KeyNotFoundException for a missing name, so call HasArgument first.
      return operation.AnonymousArguments[optionName];
    }
  }
}
