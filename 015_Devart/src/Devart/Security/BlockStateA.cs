/*
 * Holds eighteen unsigned 32-bit words as a mutable value type that only stores and returns them.
 * Word0 is a public field that Word0Value also exposes, word1 can only be written through
 * BuildBlockState, and each other word has a plain get/set property.
 */
using System;

namespace Devart.Security
{
  /// <summary>
  /// Because this is a struct, assignment and property reads produce copies, so setting a word on a
  /// copy leaves the original unchanged; a default instance has every word at zero.
  /// </summary>
  internal struct BlockStateA
  {
    public UInt32 Word0;
    public UInt32 Word0Value { get { return Word0; } set { Word0 = value; } }
    private System.UInt32 word1;
    public System.UInt32 Word1Value { get { return word1; } }
    /// <summary>
    /// Only way to change word1, since Word1Value has no setter; it must be called on the variable
    /// that owns the struct, because calling it on a copy changes only that copy.
    /// </summary>
    public void BuildBlockState(System.UInt32 value) { word1 = value; }
    private System.UInt32 word2;
    public System.UInt32 Word2Value { get { return word2; } set { word2 = value; } }
    private System.UInt32 word3;
    public System.UInt32 Word3Value { get { return word3; } set { word3 = value; } }
    private System.UInt32 word4;
    public System.UInt32 Word4Value { get { return word4; } set { word4 = value; } }
    private System.UInt32 word5;
    public System.UInt32 Word5Value { get { return word5; } set { word5 = value; } }
    private System.UInt32 word6;
    public System.UInt32 Word6Value { get { return word6; } set { word6 = value; } }
    private System.UInt32 word7;
    public System.UInt32 Word7Value { get { return word7; } set { word7 = value; } }
    private System.UInt32 word8;
    public System.UInt32 Word8Value { get { return word8; } set { word8 = value; } }
    private System.UInt32 word9;
    public System.UInt32 Word9Value { get { return word9; } set { word9 = value; } }
    private System.UInt32 word10;
    public System.UInt32 Word10Value { get { return word10; } set { word10 = value; } }
    private System.UInt32 word11;
    public System.UInt32 Word11Value { get { return word11; } set { word11 = value; } }
    private System.UInt32 word12;
    public System.UInt32 Word12Value { get { return word12; } set { word12 = value; } }
    private System.UInt32 word13;
    public System.UInt32 Word13Value { get { return word13; } set { word13 = value; } }
    private System.UInt32 word14;
    public System.UInt32 Word14Value { get { return word14; } set { word14 = value; } }
    private System.UInt32 word15;
    public System.UInt32 Word15Value { get { return word15; } set { word15 = value; } }
    private System.UInt32 word16;
    public System.UInt32 Word16Value { get { return word16; } set { word16 = value; } }
    private System.UInt32 word17;
    public System.UInt32 Word17Value { get { return word17; } set { word17 = value; } }
  }
}
