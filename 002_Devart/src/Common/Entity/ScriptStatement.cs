/*
 * Carries one statement's text, whether a command delimiter may follow it, and a list of error
 * codes that starts empty.
 */
using System.Collections.Generic;

namespace Devart.Common.Entity
{
  internal class ScriptStatement
  {
    public string Text { get; set; }
    public bool AllowCommandDelimiter { get; set; }
    public List<int> ErrorCodes { get; private set; }

    public ScriptStatement()
    {
      this.AllowCommandDelimiter = true;
      this.ErrorCodes = new List<int>();
    }
  }
}
