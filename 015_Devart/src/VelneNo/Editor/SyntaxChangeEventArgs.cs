/*
 * Event data holding a TokenKind with Start and End integers, all assigned by the constructor.
 */
namespace VelneNo.Editor
{
using VelneNo.Syntax;
using System;
internal class SyntaxChangeEventArgs : EventArgs
{
    public TokenKind Kind;
    public int Start;
    public int End;

    public SyntaxChangeEventArgs(TokenKind A_0, int A_1, int A_2)
    {
        this.Kind = A_0;
        this.Start = A_1;
        this.End = A_2;
    }
}
}
