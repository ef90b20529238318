/*
 * ScriptWriter that can switch the script to bare "\n" line breaks: WriteLeadingNewline rewrites
 * the existing text once, and Reset returns to normal mode.
 */
using System;
using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity
{
  internal class OracleScriptWriter : ScriptWriter
  {
    bool scriptCorrected;

    public OracleScriptWriter()
    {
    }

    public void WriteLeadingNewline()
    {
      if (!scriptCorrected)
      {
        // Converts every Environment.NewLine written so far to "\n", and the flag keeps this from
        // running twice.
        ReplaceText(Environment.NewLine, "\n");
        scriptCorrected = true;
      }
    }

    public override ScriptWriter AppendLine(string line)
    {
      // After the switch, the break goes before the line rather than after it: text "a" followed
      // by AppendLine("b") gives "a\nb".
      if (scriptCorrected)
      {
        Append("\n");
        Append(line);
      }
      else 
        base.AppendLine(line);
      
      return this;
    }

    public override void Reset()
    {
      base.Reset();
      scriptCorrected = false;
    }
  }
}
