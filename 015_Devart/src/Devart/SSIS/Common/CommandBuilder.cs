using System.Data.Common;

namespace Devart.Common
{
  /// <summary>Where a command builder takes key columns from: nowhere, or the server's metadata.</summary>
  public enum MetadataLocation
  {
    None,
    Server
  }

  /// <summary>
  /// A command builder whose generated statements can be narrowed to given columns. Column lists
  /// are names separated by ';'. The provider's builder implements it; the SSIS destination builds
  /// its insert, update and delete commands through it.
  /// </summary>
  public abstract class CommandBuilder : DbCommandBuilder
  {
    /// <summary>Marks every column as key (Server: as the server's metadata says; None: none).</summary>
    public abstract void SetAllPrimaryKeys(MetadataLocation location);

    /// <summary>Whether every column takes part in the statements.</summary>
    public abstract void SetAllValues(bool value);

    /// <summary>The columns set by UPDATE and written by INSERT.</summary>
    public abstract void SetSpecificWhereColumns(string columns);

    /// <summary>The columns of the WHERE clause of UPDATE and DELETE.</summary>
    public abstract void SetSpecificKeyColumns(string columns);

    /// <summary>The columns an INSERT returns into output parameters.</summary>
    public abstract void SetSpecificReturningColumns(string columns);
  }

  /// <summary>A data adapter of a provider that can put parameter values into the SQL text as literals.</summary>
  public abstract class DbDataAdapterWithParamLiterals : DbDataAdapter
  {
  }
}
