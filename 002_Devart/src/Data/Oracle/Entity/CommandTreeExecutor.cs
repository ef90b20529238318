/*
 * Oracle executor for translated command trees. It supplies OracleCommand, OracleDmlBuilder and
 * OracleEntityCommand objects, all tied to the server version given at construction. For a query
 * it copies the statement's parameters onto the command and generates Oracle SQL. It then renames
 * identifiers the generator marked for dropping, removes the parameters it marked for removal, and
 * wraps the result.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;
using Devart.Data.Oracle;
using Devart.Common.Entity;
using Devart.Common;

namespace Devart.Data.Oracle.Entity
{
  class CommandTreeExecutor : CommandTreeExecutorBase
  {
    private OracleServerVersionBase serverVersion;

    public CommandTreeExecutor(CommandDefinition commandTree, OracleServerVersionBase serverVersion) : base(commandTree)
    {
      this.serverVersion = serverVersion;
    }

    protected override DbCommandBase CreateCommand()
    {
      return new OracleCommand() { Cached = OracleEntityProviderServices.CachedCommands };
    }

    protected override CommandOptions CreateCommandBuilder()
    {
      return new OracleDmlBuilder(serverVersion);
    }

    protected override EntityCommand CreateResult(CommandDefinition definition, DbCommandBase command, CommandOptions options)
    {
      return new OracleEntityCommand(command, definition, options.GetResultColumns(), serverVersion, null);
    }

    protected override EntityCommand CreateModificationExecution(DbStatement statement, DbCommandBase command)
    {
      OracleSqlGenerator generator = new OracleSqlGenerator(serverVersion);
      List<ColumnMapping> columns;
      string cmdText;

      // Parameters are added before SQL generation so that the names listed in RemoveParameters
      // can be found and taken out afterwards.
      foreach (DbParameter2 parameter in statement.Parameters)
      {
        OracleTypedParameter oracleParameter = new OracleTypedParameter();
        oracleParameter.ParameterName = parameter.ParameterName;
        oracleParameter.SetManaged(parameter.IsQuoted);
        OracleParameterBuilder.Instance.SetParameterType(oracleParameter, parameter);

        command.Parameters.Add(oracleParameter);
      }

      cmdText = generator.GenerateSql(statement, out columns);

      if (generator.DropParameters.Count > 0)
      {
        cmdText = RenameIdentifiers(cmdText, generator);
      }

      if (generator.RemoveParameters.Count > 0)
      {
        foreach (string removeParameter in generator.RemoveParameters)
        {
          command.Parameters.RemoveAt(command.Parameters.IndexOf(removeParameter));
        }
      }

      command.CommandText = cmdText;
      // The statement is passed on only when it carries a positive Limit; otherwise null is
      // passed.
      return new OracleEntityCommand(command, statement.Limit > 0 ? statement : null, columns, serverVersion, null);
    }

    /// <summary>
    /// For each dropped identifier, picks a fresh name R1, R2 and so on, and replaces only the
    /// occurrences that stand as whole identifiers. The counter carries on across identifiers, so
    /// two dropped names never get the same replacement.
    /// </summary>
    public string RenameIdentifiers(string cmdText, OracleSqlGenerator generator)
    {
      int paramIndex = 1; // start value
      foreach (string parameter in generator.DropParameters)
      {
        if (string.IsNullOrEmpty(parameter))
        {
          // An empty search string matches at every position, so the scan below would never move
          // forward; it is rejected here instead.
          throw new InvalidOperationException("Invalid empty identifier.");
        }

        // find clean unused name
        string cleanName = "";
        do
        {
          // A candidate is skipped if it appears anywhere in the text, even inside a longer word,
          // so text containing R12 makes R1 unavailable.
          cleanName = "R" + paramIndex++;
        } while (cmdText.Contains(cleanName));

        StringBuilder builder = new StringBuilder(cmdText.Length);
        int start = 0;
        int found = 0;
        int index = 0;
        do
        {
          found = cmdText.IndexOf(parameter, start);
          if (found < 0)
            break;

          int foundEndIndex = (found + parameter.Length);
          string prefix = cmdText.Substring(0, found);
          string suffix = cmdText.Substring(foundEndIndex, cmdText.Length - foundEndIndex);

          // check if inside a name
          if (prefix.Split('"').Length % 2 == 0)
          {
            if ((prefix.Length >= 1 ? prefix[prefix.Length - 1] : '"') == '"' &&
              (suffix.Length >= 1 ? suffix[0] : '"') == '"')
            {
              builder.Append(cmdText.Substring(index, found - index));
              builder.Append(cleanName);
              index = foundEndIndex;
            }
          }
          else
          {
            // Outside quotes, the match must be bounded on both sides by whitespace, a dot, a
            // comma or the edge of the text, so ABC in t.ABC, x is renamed but ABC inside XABC is
            // not.
            char before = (prefix.Length >= 1 ? prefix[prefix.Length - 1] : ' ');
            if (char.IsWhiteSpace(before) || before == '.' || before == ',')
            {
              char after = (suffix.Length >= 1 ? suffix[0] : ' ');
              if (char.IsWhiteSpace(after) || after == '.' || after == ',')
              {
                builder.Append(cmdText.Substring(index, found - index));
                builder.Append(cleanName);
                index = foundEndIndex;
              }
            }
          }

          start = foundEndIndex;
        } while (found >= 0);

        if (index < cmdText.Length)
          builder.Append(cmdText.Substring(index, cmdText.Length - index));

        cmdText = builder.ToString();
      }

      return cmdText;
    }

  }
}
