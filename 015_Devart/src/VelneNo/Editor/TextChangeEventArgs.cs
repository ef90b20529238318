/*
 * Event data pairing a Text string with an Enabled flag, both set by the constructor.
 */
namespace VelneNo.Editor
{
using System;
internal class TextChangeEventArgs : EventArgs
{
    public string Text;
    public bool Enabled;

    public TextChangeEventArgs(string A_0, bool A_1)
    {
        this.Text = A_0;
        this.Enabled = A_1;
    }
}
}
