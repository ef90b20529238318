/*
 * Extends ScriptBuilder so a script can switch to bare \n line endings. EnsureNewLine converts
 * existing platform newlines once, and after that AppendLine writes \n before the value rather
 * than after it. Reset returns to platform newlines.
 */
using System;
using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity
{
  internal class OracleScriptBuilder : ScriptBuilder
  {
    private bool lineTerminatorHandled = false;

    public OracleScriptBuilder()
    {
    }

    public void EnsureNewLine()
    {
      if (!lineTerminatorHandled)
      {
        Replace(Environment.NewLine, "\n");
        lineTerminatorHandled = true;
      }
    }

    public override ScriptBuilder AppendLine(string value)
    {
      if (lineTerminatorHandled)
      {
        Append("\n");
        Append(value);
      }
      else
      {
        base.AppendLine(value);
      }
      return this;
    }

    public override void Reset()
    {
      base.Reset();
      lineTerminatorHandled = false;
    }
  }
}
