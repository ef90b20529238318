/*
 * Event data pairing a text string with its array of style values.
 */
using System;

namespace VelneNo.Syntax
{
  internal class StyledTextEventArgs: EventArgs
  {
    public string Text;
    public short[] Styles;

    public StyledTextEventArgs()
    {
    }
  }
}
