/*
 * Holds seventeen unsigned 32-bit fields as a mutable value type that only stores and returns
 * values. field0 is exposed read-only through Field0Value and written only by BuildHeaderA, and
 * fields 1 through 16 each have a plain get/set property.
 */
using System;

namespace Devart.Security
{
  /// <summary>
  /// As a struct it is copied on assignment and when returned from a property, so writes must
  /// target the variable that owns it; a default instance starts with all fields at zero.
  /// </summary>
  internal struct BlockStateB
  {
    private UInt32 field0;
    public UInt32 Field0Value { get { return field0; } }
    /// <summary>
    /// Only writer of field0, since Field0Value has no setter; calling it on a copy of the struct
    /// changes only that copy.
    /// </summary>
    public void BuildHeaderA(UInt32 value) { field0 = value; }
    private System.UInt32 field1;
    public System.UInt32 Field1Value { get { return field1; } set { field1 = value; } }
    private System.UInt32 field2;
    public System.UInt32 Field2Value { get { return field2; } set { field2 = value; } }
    private System.UInt32 field3;
    public System.UInt32 Field3Value { get { return field3; } set { field3 = value; } }
    private System.UInt32 field4;
    public System.UInt32 Field4Value { get { return field4; } set { field4 = value; } }
    private System.UInt32 field5;
    public System.UInt32 Field5Value { get { return field5; } set { field5 = value; } }
    private System.UInt32 field6;
    public System.UInt32 Field6Value { get { return field6; } set { field6 = value; } }
    private System.UInt32 field7;
    public System.UInt32 Field7Value { get { return field7; } set { field7 = value; } }
    private System.UInt32 field8;
    public System.UInt32 Field8Value { get { return field8; } set { field8 = value; } }
    private System.UInt32 field9;
    public System.UInt32 Field9Value { get { return field9; } set { field9 = value; } }
    private System.UInt32 field10;
    public System.UInt32 Field10Value { get { return field10; } set { field10 = value; } }
    private System.UInt32 field11;
    public System.UInt32 Field11Value { get { return field11; } set { field11 = value; } }
    private System.UInt32 field12;
    public System.UInt32 Field12Value { get { return field12; } set { field12 = value; } }
    private System.UInt32 field13;
    public System.UInt32 Field13Value { get { return field13; } set { field13 = value; } }
    private System.UInt32 field14;
    public System.UInt32 Field14Value { get { return field14; } set { field14 = value; } }
    private System.UInt32 field15;
    public System.UInt32 Field15Value { get { return field15; } set { field15 = value; } }
    private System.UInt32 field16;
    public System.UInt32 Field16Value { get { return field16; } set { field16 = value; } }
  }
}
