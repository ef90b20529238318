/*
 * Event data with Name, Visible and Position; the constructor always overwrites Visible's
 * initializer of true.
 */
namespace VelneNo.Editor
{
using System;
internal class TextEditEventArgs : EventArgs
{
    public string Name;
    public bool Visible = true;
    public int Position;

    public TextEditEventArgs(string A_0, bool A_1, int A_2)
    {
        this.Name = A_0;
        this.Visible = A_1;
        this.Position = A_2;
    }
}
}
