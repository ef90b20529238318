/*
 * Write sends the client's national charset id twice and a version byte. From protocol level 6 it
 * adds length-prefixed capability blocks, and from level 13 also a raw time zone block and two
 * extra bytes; then comes the type list that the static constructor builds once. At level 13 the
 * layout widens: type values go out as 16-bit integers instead of single bytes, and Read likewise
 * takes 15 fixed bytes and 16-bit values from the reply. Read checks cwg, keeps the last of those
 * fixed bytes as the server flags and skips the server's own list up to two zeros in a row. Both
 * methods read and change ProtocolInfo state and end with an ApplyPacketHeader call.
 */
using System;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// Builds the session-opening packet that agrees on capabilities, client time zone and type
  /// formats with the server, then reads the server's matching reply. Field contents depend on the
  /// negotiated protocol level from ProtocolInfo.ProtocolVersion.
  /// </summary>
  internal class SessionInitPacket : OracleResponse
  {
    /// <summary>
    /// Fixed-position block sent after a one-byte length prefix. Each Write call rebuilds it, as 38
    /// bytes at protocol level 13 and above or 24 bytes at levels 6 to 12, and then patches bytes
    /// 4, 15 and 23 before writing it.
    /// </summary>
    private byte[] compileTimeCapabilities;
    /// <summary>
    /// Second length-prefixed block, also rebuilt by each Write: 7 bytes at level 13 and above, a
    /// single byte below that.
    /// </summary>
    private byte[] runtimeCapabilities;
    /// <summary>
    /// 15-byte block written raw, with no length prefix, and only at level 13 and above; it is set
    /// to null otherwise so Write skips it. Bytes 0 and 7 hold 128, bytes 4 to 6 hold the biased
    /// UTC offset and byte 14 holds the client flags; the rest stay zero.
    /// </summary>
    private byte[] clientTimeZoneInfo;
    /// <summary>
    /// Two raw bytes appended after the time zone block at level 13 and above; null below that,
    /// which makes Write leave them out.
    /// </summary>
    private byte[] extendedCapabilities;
    /// <summary>
    /// Copied into byte 14 of the time zone block, so it reaches the server only at level 13 and
    /// above.
    /// </summary>
    private byte clientFlags;
    /// <summary>
    /// Filled by Read from byte 14 of the 15 fixed reply bytes at level 13 and above, and set to 0
    /// by Read at lower levels; it keeps its default of 0 until Read runs.
    /// </summary>
    private byte serverFlags;
    /// <summary>
    /// When true, byte 4 of the compile-time block becomes 5 at every protocol level, before the
    /// ServerTypeCode mask is applied.
    /// </summary>
    private bool reducedCapabilities;
    /// <summary>
    /// Shared by all instances and filled once by the static constructor. Slot 0 holds the index of
    /// the next free slot, not a count of entries, and data starts at slot 1. Write sends slots 1
    /// through that index, so the last value sent is the unwritten next slot, which is zero.
    /// </summary>
    private static short[] typeRepresentations;
    /// <summary>
    /// Default form: full capabilities and client flags of 0.
    /// </summary>
    public SessionInitPacket(OracleNetSession session)
      : this(session, false, (byte)0)
    {
    }

    /// <summary>
    /// The reduced flag lowers byte 4 of the compile-time block to 5 unless the level-13
    /// case applies. clientFlags is echoed in byte 14 of the time zone block.
    /// </summary>
    public SessionInitPacket(OracleNetSession session, bool reducedCapabilities, byte clientFlags)
      : base(session)
    {
      // Read compares cwg with 2 after base.Read and raises unknown error 1 on any other value, so
      // this preset and that check must agree.
      this.cwg = 2;
      this.reducedCapabilities = reducedCapabilities;
      this.clientFlags = clientFlags;
    }

    /// <summary>
    /// Writes in a fixed order: the base part, the charset ids, the version byte, the capability
    /// blocks from level 6, the header call, then the type list. The capability arrays are rebuilt
    /// on each call, so writing twice repeats the same bytes as long as ProtocolInfo and the local
    /// UTC offset have not changed.
    /// </summary>
    public override void Write()
    {
      // ServerVersion is assigned before base.Write and is the value written as the byte after the
      // two charset ids; the new value also stays in ProtocolInfo after Write returns.
      ProtocolInfo.ServerVersion = (byte)2;
      base.Write();
      // The national charset id goes out twice, each time as a 16-bit value, right after whatever
      // base.Write emitted.
      OutputWriter.WriteUInt16(ProtocolInfo.ClientNCharsetId);
      OutputWriter.WriteUInt16(ProtocolInfo.ClientNCharsetId);
      OutputWriter.WriteByte(ProtocolInfo.ServerVersion);
      // Below level 6 no capability blocks are sent, and the packet goes from the version byte
      // straight to the header call and the type list.
      if (ProtocolInfo.ProtocolVersion >= 6)
      {
        // Level 13 and above get the long blocks plus the time zone and extra blocks. Levels 6 to
        // 12 get the short forms, whose 24 compile-time bytes match the first 24 long bytes except
        // at byte 7.
        if (ProtocolInfo.ProtocolVersion >= 13)
        {
          // Only bytes 4, 15 and 23 of this template change later; every other byte goes out
          // exactly as listed.
          this.compileTimeCapabilities = new byte[38]
          {
             (byte) 0,
             (byte) 0,
             (byte) 0,
             (byte) 0,
             (byte) 15,
             (byte) 0,
             (byte) 0,
             (byte) 7,
             (byte) 0,
             (byte) 0,
             (byte) 0,
             (byte) 0,
             (byte) 0,
             (byte) 0,
             (byte) 0,
             (byte) 0,
             (byte) 0,
             (byte) 3,
             (byte) 0,
             (byte) 0,
             (byte) 0,
             (byte) 0,
             (byte) 0,
             (byte) 1,
             (byte) 0,
             (byte) 0,
             (byte) 5,
             (byte) 1,
             (byte) 0,
             (byte) 0,
             (byte) 0,
             (byte) 0,
             (byte) 0,
             (byte) 0,
             (byte) 0,
             (byte) 0,
             (byte) 2,
             (byte) 26
          };
          // Sent after a one-byte length of 7.
          this.runtimeCapabilities = new byte[7] { (byte)2, (byte)1, (byte)0, (byte)0, (byte)24, (byte) 0, (byte)7 };
          // The offset is taken for the current local time, so it reflects the daylight saving in
          // effect at the moment Write runs.
          TimeSpan utcOffset = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now.ToLocalTime());
          // A new array starts all zero; only bytes 0, 4 to 7 and 14 are set below.
          this.clientTimeZoneInfo = new byte[15];
          this.clientTimeZoneInfo[0] = (byte)128;
          // Hours, minutes and seconds each go out biased by 60. For UTC+05:30 the bytes are 65,
          // 90 and 60. For UTC-03:30 both the hours and the minutes are negative, giving 57, 30
          // and 60. The mask with 255 leaves these values as they are.
          this.clientTimeZoneInfo[4] = (byte)((uint)(byte)(utcOffset.Hours + 60) & (uint)byte.MaxValue);
          this.clientTimeZoneInfo[5] = (byte)((uint)(byte)(utcOffset.Minutes + 60) & (uint)byte.MaxValue);
          this.clientTimeZoneInfo[6] = (byte)((uint)(byte)(utcOffset.Seconds + 60) & (uint)byte.MaxValue);
          this.clientTimeZoneInfo[7] = (byte)128;
          // Byte 14 carries the constructor's client flags; Read takes the server flags from the
          // same position of its 15-byte reply block.
          this.clientTimeZoneInfo[14] = this.clientFlags;
          // Two raw bytes, sent with no length prefix directly after the time zone block.
          this.extendedCapabilities = new byte[2] { (byte)208, (byte)7 };
        }
        else
        {
          // Template for levels 6 to 12.
          this.compileTimeCapabilities = new byte[24]
          {
             (byte) 0,
             (byte) 0,
             (byte) 0,
             (byte) 0,
             (byte) 15,
             (byte) 0,
             (byte) 0,
             (byte) 6,
             (byte) 0,
             (byte) 0,
             (byte) 0,
             (byte) 0,
             (byte) 0,
             (byte) 0,
             (byte) 0,
             (byte) 0,
             (byte) 0,
             (byte) 3,
             (byte) 0,
            (byte) 0,
             (byte) 0,
             (byte) 0,
             (byte) 0,
             (byte) 1
          };
          // One-byte runtime block. The time zone and extra blocks are set to null so the null
          // checks below leave them out at these levels.
          this.runtimeCapabilities = new byte[1] { (byte)2 };
          this.clientTimeZoneInfo = (byte[])null;
          this.extendedCapabilities = (byte[])null;
        }
        // Both templates are at least 24 bytes long, so byte 23 exists on every path through here.
        // It starts at 1, becomes 3 at levels 9 and 10, and becomes 67 at level 11 and above,
        // since 1 | 2 | 64 = 67.
        if (this.compileTimeCapabilities.Length >= 24)
        {
          if (ProtocolInfo.ProtocolVersion >= 9)
            this.compileTimeCapabilities[23] |= (byte)2;
          if (ProtocolInfo.ProtocolVersion >= 11)
            this.compileTimeCapabilities[23] |= (byte)64;
        }
        // Byte 4 gets one of three values. It is 47 at level 13 and above without the reduced
        // flag, 5 whenever the reduced flag is set at any level, and 15 otherwise, which equals
        // the template value. The mask below can only clear bits: a mask of 15 turns 47 into 15
        // and leaves 15 and 5 unchanged.
        if (ProtocolInfo.ProtocolVersion >= 13 && !this.reducedCapabilities)
          this.compileTimeCapabilities[4] = (byte)47;
        else if (this.reducedCapabilities)
          this.compileTimeCapabilities[4] = (byte)5;
        else
          this.compileTimeCapabilities[4] = (byte)15;
        // The mask from ProtocolInfo.ServerTypeCode is applied last. This keeps byte 4 within what w()
        // allows, whichever of the three values was picked above.
        this.compileTimeCapabilities[4] &= ProtocolInfo.ServerTypeCode;
        // Byte 15 is zero in both templates and becomes 40 only when fast authentication is
        // allowed.
        if (ProtocolInfo.IsFastAuthAllowed)
          this.compileTimeCapabilities[15] = (byte)40;
        // Each capability block is preceded by its length as one byte: 38 or 24 here, and 7 or 1
        // for the runtime block. The blocks are written only after all the patches above, so the
        // sent bytes include them.
        OutputWriter.WriteByte((byte)this.compileTimeCapabilities.Length);
        OutputWriter.WriteRawBytes(this.compileTimeCapabilities);
        OutputWriter.WriteByte((byte)this.runtimeCapabilities.Length);
        OutputWriter.WriteRawBytes(this.runtimeCapabilities);
        // The time zone and extra blocks carry no length prefix, so the receiver must know their
        // sizes of 15 and 2 bytes; both appear only at level 13 and above.
        if (this.clientTimeZoneInfo != null)
          OutputWriter.WriteRawBytes(this.clientTimeZoneInfo);
        if (this.extendedCapabilities != null)
          OutputWriter.WriteRawBytes(this.extendedCapabilities);
      }
      // Runs on every path, including levels below 6, after the capability blocks and before the
      // type list. Read makes a similar call, with a different array, once the reply has been
      // consumed.
      ProtocolInfo.ApplyPacketHeader(new byte[4] { (byte)0, (byte)0, (byte)1, (byte) 1 });
      // Levels 5 and up send the table built by the static constructor; lower levels send the
      // fixed array from GetLegacyTypeRepresentations instead.
      if (ProtocolInfo.ProtocolVersion >= 5)
      {
        // The bound is inclusive. Slot typeRepresentations[0] is the next free slot, which
        // AddTypeRepresentation has not written, so the loop ends by sending a zero. Four-slot
        // entries end in 0 and two-slot entries are a code then 0, so this extra zero closes the
        // list with two zeros in a row, the same end that Read waits for in the reply. No code in
        // the table is zero, so two zeros in a row cannot occur earlier.
        for (int index = 1; index <= (int)SessionInitPacket.typeRepresentations[0]; ++index)
        {
          // At level 13 and above each value is written as a 16-bit integer; at levels 5 to 12
          // each is written as a single byte.
          if (ProtocolInfo.ProtocolVersion >= 13)
            OutputWriter.WriteUInt16((ushort)SessionInitPacket.typeRepresentations[index]);
          else
            OutputWriter.WriteByte((byte)SessionInitPacket.typeRepresentations[index]);
        }
      }
      else
        OutputWriter.WriteRawBytes(GetLegacyTypeRepresentations());
    }

    /// <summary>
    /// Reads the reply in the same order that Write built its request: the base part, the cwg
    /// check, the fixed block at level 13 and above, the type list, then the header call. Nothing
    /// from the type list is kept; only serverFlags is stored.
    /// </summary>
    public override void Read()
    {
      base.Read();
      // cwg is checked only after base.Read has run, and any value other than 2 stops parsing with
      // unknown error 1 before the body is read.
      if ((int)this.cwg != (int)2)
        OracleHelper.ThrowUnknownError(1);
      // At level 13 and above the reply opens with 15 fixed bytes, the same size as the client's
      // time zone block. Only the last one, byte 14, is kept, as the server flags. Below level 13
      // no such block is read and the flags are set to 0.
      if (ProtocolInfo.ProtocolVersion >= 13)
      {
        byte[] bytes = InputReader.ReadFixedBytes(15);
        this.serverFlags = bytes[14];
      }
      else
        this.serverFlags = (byte)0;
      // num counts zero values in a row. The server's list is read and discarded: a nonzero value
      // resets the count, and the loop ends after the second zero in a row. For example, the
      // values 12, 0, 5, 0, 0 give counts 0, 1, 0, 1, 2, so reading stops after the fifth value.
      // The loop always reads at least two values.
      int num = 0;
      do
      {
        // Each value is 16 bits wide at level 13 and above and one byte below, the same widths
        // Write uses for its type list.
        if ((ProtocolInfo.ProtocolVersion >= 13 ? (int)InputReader.ReadUInt16() : (int)InputReader.ReadByte()) != 0)
          num = 0;
        else
          ++num;
      }
      while (num < 2);
      // Applied only after the whole reply is consumed, whereas Write makes its call before
      // sending its type list.
      ProtocolInfo.ApplyPacketHeader(new byte[4] { (byte)0, (byte)1, (byte)1, (byte) 1 });
    }

    /// <summary>
    /// The flags given to the constructor, which reach the server only at level 13 and above.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public byte GetClientFlags()
    {
      return this.clientFlags;
    }

    /// <summary>
    /// 0 until Read has run, and still 0 after Read at levels below 13.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public byte GetServerFlags()
    {
      return this.serverFlags;
    }

    /// <summary>
    /// Appends one entry at slot typeRepresentations[0] and advances that index. With a nonzero
    /// convertedType the entry takes four slots: typeCode, convertedType, representation, 0. With
    /// convertedType 0 it takes two, typeCode and 0, and representation is not stored. Example: the
    /// first call, (1, 0, 1, 1), starts at index 1, fills slots 1 to 4 with 1, 1, 1, 0 and leaves
    /// the index at 5.
    /// </summary>
    private static void AddTypeRepresentation(short typeCode, short category, short convertedType, short representation)
    {
      var length = (int)SessionInitPacket.typeRepresentations[0];
      // Growth is checked against four slots even for a two-slot entry, so slots length to
      // length+3 always exist before the writes below.
      if (SessionInitPacket.typeRepresentations.Length < length + 4)
      {
        // The new array keeps slot 0 and doubles the data area, so 2,369 slots become 4,737. Only
        // slots 0 to length are copied; the rest start as zero, which keeps the next free slot at
        // zero as Write expects.
        var resized = new short[(SessionInitPacket.typeRepresentations.Length - 1) * 2 + 1];
        Array.Copy((Array)SessionInitPacket.typeRepresentations, 0, (Array)resized, 0, (int)SessionInitPacket.typeRepresentations[0] + 1);
        SessionInitPacket.typeRepresentations = (short[])null;
        SessionInitPacket.typeRepresentations = resized;
      }
      // Read back after any resize; the copy kept slot 0, so this equals length.
      short num = SessionInitPacket.typeRepresentations[0];
      SessionInitPacket.typeRepresentations[(int)num] = typeCode;
      SessionInitPacket.typeRepresentations[(int)num + 1] = convertedType;
      // A converted type of 0 gives a two-slot entry.
      if ((int)convertedType == 0)
      {
        SessionInitPacket.typeRepresentations[0] = (short)((int)num + 2);
      }
      else
      {
        // Each four-slot entry ends with an explicit 0 after the representation.
        SessionInitPacket.typeRepresentations[(int)num + 2] = representation;
        SessionInitPacket.typeRepresentations[(int)num + 3] = (short)0;
        SessionInitPacket.typeRepresentations[0] = (short)((int)num + 4);
      }
    }

    /// <summary>
    /// Used only below protocol level 5. A new array is built on each call, so no caller can change
    /// the bytes that a later call returns.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    private static byte[] GetLegacyTypeRepresentations()
    {
      return new byte[]
      {
         (byte) 1,
         (byte) 1,
         (byte) 1,
         (byte) 0,
         (byte) 2,
         (byte) 2,
         (byte) 10,
         (byte) 0,
         (byte) 8,
         (byte) 8,
         (byte) 1,
         (byte) 0,
         (byte) 12,
         (byte) 12,
         (byte) 10,
         (byte) 0,
         (byte) 23,
         (byte) 23,
         (byte) 1,
         (byte) 0,
         (byte) 24,
         (byte) 24,
         (byte) 1,
         (byte) 0,
         (byte) 25,
         (byte) 25,
         (byte) 1,
         (byte) 0,
         (byte) 26,
         (byte) 26,
         (byte) 1,
         (byte) 0,
         (byte) 27,
         (byte) 27,
         (byte) 1,
         (byte) 0,
         (byte) 28,
         (byte) 28,
         (byte) 1,
         (byte) 0,
         (byte) 29,
         (byte) 29,
         (byte) 1,
         (byte) 0,
         (byte) 30,
         (byte) 30,
         (byte) 1,
         (byte) 0,
         (byte) 31,
         (byte) 31,
         (byte) 1,
         (byte) 0,
         (byte) 32,
         (byte) 32,
         (byte) 1,
         (byte) 0,
         (byte) 33,
         (byte) 33,
         (byte) 1,
         (byte) 0,
         (byte) 10,
         (byte) 10,
         (byte) 1,
         (byte) 0,
         (byte) 11,
         (byte) 11,
         (byte) 1,
         (byte) 0,
         (byte) 34,
         (byte) 34,
         (byte) 1,
         (byte) 0,
         (byte) 35,
         (byte) 35,
         (byte) 1,
         (byte) 0,
         (byte) 36,
         (byte) 36,
         (byte) 1,
         (byte) 0,
         (byte) 37,
         (byte) 37,
         (byte) 1,
         (byte) 0,
         (byte) 38,
         (byte) 38,
         (byte) 1,
         (byte) 0,
         (byte) 40,
         (byte) 40,
         (byte) 1,
         (byte) 0,
         (byte) 41,
         (byte) 41,
         (byte) 1,
         (byte) 0,
         (byte) 42,
         (byte) 42,
         (byte) 1,
         (byte) 0,
         (byte) 43,
         (byte) 43,
         (byte) 1,
         (byte) 0,
         (byte) 44,
         (byte) 44,
         (byte) 1,
         (byte) 0,
         (byte) 45,
         (byte) 45,
         (byte) 1,
         (byte) 0,
         (byte) 46,
         (byte) 46,
         (byte) 1,
         (byte) 0,
         (byte) 47,
         (byte) 47,
         (byte) 1,
         (byte) 0,
         (byte) 48,
         (byte) 48,
         (byte) 1,
         (byte) 0,
         (byte) 49,
         (byte) 49,
         (byte) 1,
         (byte) 0,
         (byte) 50,
         (byte) 50,
         (byte) 1,
         (byte) 0,
         (byte) 51,
         (byte) 51,
         (byte) 1,
         (byte) 0,
         (byte) 52,
         (byte) 52,
         (byte) 1,
         (byte) 0,
         (byte) 53,
         (byte) 53,
         (byte) 1,
         (byte) 0,
         (byte) 54,
         (byte) 54,
         (byte) 1,
         (byte) 0,
         (byte) 55,
         (byte) 55,
         (byte) 1,
         (byte) 0,
         (byte) 56,
         (byte) 56,
         (byte) 1,
         (byte) 0,
         (byte) 57,
        (byte) 57,
         (byte) 1,
         (byte) 0,
         (byte) 58,
         (byte) 58,
         (byte) 1,
         (byte) 0,
         (byte) 59,
         (byte) 59,
         (byte) 1,
         (byte) 0,
         (byte) 60,
         (byte) 60,
         (byte) 1,
         (byte) 0,
         (byte) 61,
         (byte) 61,
         (byte) 1,
         (byte) 0,
         (byte) 62,
         (byte) 62,
         (byte) 1,
         (byte) 0,
         (byte) 63,
         (byte) 63,
         (byte) 1,
         (byte) 0,
         (byte) 64,
         (byte) 64,
         (byte) 1,
         (byte) 0,
         (byte) 65,
         (byte) 65,
         (byte) 1,
         (byte) 0,
         (byte) 66,
         (byte) 66,
         (byte) 1,
         (byte) 0,
         (byte) 67,
         (byte) 67,
         (byte) 1,
         (byte) 0,
         (byte) 71,
         (byte) 71,
         (byte) 1,
         (byte) 0,
         (byte) 72,
         (byte) 72,
         (byte) 1,
         (byte) 0,
         (byte) 73,
         (byte) 73,
         (byte) 1,
         (byte) 0,
         (byte) 75,
         (byte) 75,
         (byte) 1,
         (byte) 0,
         (byte) 77,
         (byte) 77,
         (byte) 1,
         (byte) 0,
         (byte) 78,
         (byte) 78,
         (byte) 1,
         (byte) 0,
         (byte) 79,
         (byte) 79,
         (byte) 1,
         (byte) 0,
         (byte) 80,
         (byte) 80,
         (byte) 1,
         (byte) 0,
         (byte) 81,
         (byte) 81,
         (byte) 1,
         (byte) 0,
         (byte) 82,
         (byte) 82,
         (byte) 1,
         (byte) 0,
         (byte) 83,
         (byte) 83,
         (byte) 1,
         (byte) 0,
         (byte) 84,
         (byte) 84,
         (byte) 1,
         (byte) 0,
         (byte) 85,
         (byte) 85,
         (byte) 1,
         (byte) 0,
         (byte) 86,
         (byte) 86,
         (byte) 1,
         (byte) 0,
         (byte) 87,
         (byte) 87,
         (byte) 1,
         (byte) 0,
         (byte) 89,
         (byte) 89,
         (byte) 1,
         (byte) 0,
         (byte) 90,
         (byte) 90,
         (byte) 1,
         (byte) 0,
         (byte) 92,
        (byte) 92,
         (byte) 1,
         (byte) 0,
         (byte) 93,
         (byte) 93,
         (byte) 1,
         (byte) 0,
         (byte) 98,
         (byte) 98,
         (byte) 1,
         (byte) 0,
         (byte) 99,
         (byte) 99,
         (byte) 1,
         (byte) 0,
         (byte) 103,
         (byte) 103,
         (byte) 1,
         (byte) 0,
         (byte) 107,
         (byte) 107,
         (byte) 1,
         (byte) 0,
         (byte) 117,
         (byte) 117,
         (byte) 1,
         (byte) 0,
         (byte) 120,
         (byte) 120,
         (byte) 1,
         (byte) 0,
         (byte) 124,
         (byte) 124,
         (byte) 1,
         (byte) 0,
         (byte) 125,
         (byte) 125,
         (byte) 1,
         (byte) 0,
         (byte) 126,
         (byte) 126,
         (byte) 1,
         (byte) 0,
         (byte) 127,
         (byte) 127,
         (byte) 1,
         (byte) 0,
         (byte) 128,
         (byte) 128,
         (byte) 1,
         (byte) 0,
         (byte) 129,
         (byte) 129,
         (byte) 1,
         (byte) 0,
         (byte) 130,
         (byte) 130,
         (byte) 1,
         (byte) 0,
         (byte) 131,
         (byte) 131,
         (byte) 1,
         (byte) 0,
         (byte) 132,
         (byte) 132,
         (byte) 1,
         (byte) 0,
         (byte) 133,
         (byte) 133,
         (byte) 1,
         (byte) 0,
         (byte) 134,
         (byte) 134,
         (byte) 1,
         (byte) 0,
         (byte) 135,
         (byte) 135,
         (byte) 1,
         (byte) 0,
         (byte) 136,
         (byte) 136,
         (byte) 1,
         (byte) 0,
         (byte) 137,
         (byte) 137,
         (byte) 1,
         (byte) 0,
         (byte) 138,
         (byte) 138,
         (byte) 1,
         (byte) 0,
         (byte) 139,
         (byte) 139,
         (byte) 1,
         (byte) 0,
         (byte) 140,
         (byte) 140,
         (byte) 1,
         (byte) 0,
         (byte) 141,
         (byte) 141,
         (byte) 1,
         (byte) 0,
         (byte) 142,
         (byte) 142,
         (byte) 1,
         (byte) 0,
         (byte) 143,
         (byte) 143,
         (byte) 1,
         (byte) 0,
         (byte) 144,
         (byte) 144,
         (byte) 1,
         (byte) 0,
         (byte) 145,
         (byte) 145,
         (byte) 1,
         (byte) 0,
         (byte) 148,
         (byte) 148,
         (byte) 1,
         (byte) 0,
         (byte) 149,
         (byte) 149,
         (byte) 1,
         (byte) 0,
         (byte) 150,
         (byte) 150,
         (byte) 1,
         (byte) 0,
         (byte) 151,
        (byte) 151,
         (byte) 1,
         (byte) 0,
         (byte) 157,
         (byte) 157,
         (byte) 1,
         (byte) 0,
         (byte) 158,
         (byte) 158,
         (byte) 1,
         (byte) 0,
         (byte) 159,
         (byte) 159,
         (byte) 1,
         (byte) 0,
         (byte) 160,
         (byte) 160,
         (byte) 1,
         (byte) 0,
         (byte) 161,
         (byte) 161,
         (byte) 1,
         (byte) 0,
         (byte) 162,
         (byte) 162,
         (byte) 1,
         (byte) 0,
         (byte) 163,
         (byte) 163,
         (byte) 1,
         (byte) 0,
         (byte) 164,
         (byte) 164,
         (byte) 1,
         (byte) 0,
         (byte) 165,
         (byte) 165,
         (byte) 1,
         (byte) 0,
         (byte) 166,
         (byte) 166,
         (byte) 1,
         (byte) 0,
         (byte) 167,
         (byte) 167,
         (byte) 1,
         (byte) 0,
         (byte) 168,
         (byte) 168,
         (byte) 1,
         (byte) 0,
         (byte) 169,
         (byte) 169,
         (byte) 1,
         (byte) 0,
         (byte) 170,
         (byte) 170,
         (byte) 1,
         (byte) 0,
         (byte) 171,
         (byte) 171,
         (byte) 1,
         (byte) 0,
         (byte) 173,
         (byte) 173,
         (byte) 1,
         (byte) 0,
         (byte) 174,
         (byte) 174,
         (byte) 1,
         (byte) 0,
         (byte) 175,
         (byte) 175,
         (byte) 1,
         (byte) 0,
         (byte) 176,
         (byte) 176,
         (byte) 1,
         (byte) 0,
         (byte) 177,
     (byte) 177,
         (byte) 1,
         (byte) 0,
         (byte) 180,
         (byte) 180,
         (byte) 1,
         (byte) 0,
         (byte) 181,
         (byte) 181,
         (byte) 1,
         (byte) 0,
         (byte) 182,
         (byte) 182,
         (byte) 1,
         (byte) 0,
         (byte) 183,
         (byte) 183,
         (byte) 1,
         (byte) 0,
         (byte) 231,
         (byte) 231,
         (byte) 1,
         (byte) 0,
         (byte) 3,
         (byte) 2,
         (byte) 10,
         (byte) 0,
         (byte) 4,
         (byte) 2,
         (byte) 10,
         (byte) 0,
         (byte) 5,
         (byte) 1,
         (byte) 1,
         (byte) 0,
         (byte) 6,
         (byte) 2,
         (byte) 10,
         (byte) 0,
         (byte) 7,
         (byte) 2,
         (byte) 10,
         (byte) 0,
         (byte) 9,
         (byte) 1,
         (byte) 1,
         (byte) 0,
         (byte) 13,
         (byte) 0,
         (byte) 14,
         (byte) 0,
         (byte) 15,
         (byte) 23,
         (byte) 1,
         (byte) 0,
         (byte) 16,
         (byte) 0,
         (byte) 17,
         (byte) 0,
         (byte) 18,
         (byte) 0,
         (byte) 19,
         (byte) 0,
         (byte) 20,
         (byte) 0,
         (byte) 21,
         (byte) 0,
         (byte) 22,
         (byte) 0,
         (byte) 39,
         (byte) 120,
         (byte) 1,
         (byte) 93,
         (byte) 1,
         (byte) 38,
         (byte) 1,
         (byte) 0,
         (byte) 58,
         (byte) 0,
         (byte) 68,
         (byte) 2,
         (byte) 10,
         (byte) 0,
         (byte) 69,
         (byte) 0,
         (byte) 70,
         (byte) 0,
         (byte) 74,
         (byte) 0,
         (byte) 76,
         (byte) 0,
         (byte) 88,
         (byte) 0,
         (byte) 91,
         (byte) 2,
         (byte) 10,
         (byte) 0,
         (byte) 94,
         (byte) 1,
         (byte) 1,
         (byte) 0,
         (byte) 95,
         (byte) 23,
         (byte) 1,
         (byte) 0,
         (byte) 96,
         (byte) 96,
         (byte) 1,
         (byte) 0,
         (byte) 97,
         (byte) 96,
         (byte) 1,
         (byte) 0,
         (byte) 100,
         (byte) 0,
         (byte) 101,
         (byte) 0,
         (byte) 102,
         (byte) 102,
         (byte) 1,
         (byte) 0,
         (byte) 104,
         (byte) 0,
         (byte) 105,
         (byte) 0,
         (byte) 106,
         (byte) 106,
         (byte) 1,
         (byte) 0,
         (byte) 107,
         (byte) 0,
         (byte) 108,
         (byte) 109,
         (byte) 1,
         (byte) 0,
         (byte) 109,
         (byte) 109,
         (byte) 1,
         (byte) 0,
         (byte) 110,
         (byte) 111,
         (byte) 1,
         (byte) 0,
         (byte) 111,
         (byte) 111,
         (byte) 1,
         (byte) 0,
         (byte) 112,
         (byte) 112,
         (byte) 1,
         (byte) 0,
         (byte) 113,
         (byte) 113,
         (byte) 1,
         (byte) 0,
         (byte) 114,
         (byte) 114,
         (byte) 1,
         (byte) 0,
         (byte) 115,
         (byte) 115,
         (byte) 1,
         (byte) 0,
         (byte) 116,
         (byte) 102,
         (byte) 1,
         (byte) 0,
         (byte) 118,
         (byte) 0,
         (byte) 119,
         (byte) 0,
         (byte) 121,
         (byte) 0,
         (byte) 122,
         (byte) 0,
         (byte) 123,
         (byte) 0,
         (byte) 136,
         (byte) 0,
         (byte) 146,
         (byte) 146,
        (byte) 1,
         (byte) 0,
         (byte) 147,
         (byte) 0,
         (byte) 152,
         (byte) 2,
         (byte) 10,
         (byte) 0,
         (byte) 153,
         (byte) 2,
         (byte) 10,
         (byte) 0,
         (byte) 154,
         (byte) 2,
         (byte) 10,
         (byte) 0,
         (byte) 155,
         (byte) 1,
         (byte) 1,
         (byte) 0,
         (byte) 156,
         (byte) 12,
         (byte) 10,
         (byte) 0,
         (byte) 172,
         (byte) 2,
         (byte) 10,
         (byte) 0,
         (byte) 174,
         (byte) 0,
         (byte) 0
      };
    }

    /// <summary>
    /// Runs once, before the class is first used, and fixes the order of the entries, which is the
    /// order Write sends them in. The 325 calls below include 26 with convertedType 0, so the next
    /// free index ends at 1 + 299 * 4 + 26 * 2 = 1,249. That is well within the 2,369 slots
    /// allocated, so this list never reaches the growth branch of AddTypeRepresentation.
    /// </summary>
    static SessionInitPacket()
    {
      // Slot 0 starts at 1, so the first entry lands at slot 1.
      SessionInitPacket.typeRepresentations = new short[2369];
      SessionInitPacket.typeRepresentations[0] = (short)1;
      // These first calls pass each code as its own converted type, which gives four-slot entries.
      SessionInitPacket.AddTypeRepresentation((short)1, (short)0, (short)1, (short)1);
      // In this first group, codes 2 and 12 use representation 10; every other entry uses 1.
      SessionInitPacket.AddTypeRepresentation((short)2, (short)0, (short)2, (short)10);
      SessionInitPacket.AddTypeRepresentation((short)8, (short)0, (short)8, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)12, (short)0, (short)12, (short)10);
      SessionInitPacket.AddTypeRepresentation((short)23, (short)0, (short)23, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)24, (short)0, (short)24, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)25, (short)0, (short)25, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)26, (short)0, (short)26, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)27, (short)0, (short)27, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)28, (short)0, (short)28, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)29, (short)0, (short)29, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)30, (short)0, (short)30, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)31, (short)0, (short)31, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)32, (short)0, (short)32, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)33, (short)0, (short)33, (short)1);
      // From here to code 585 every entry again maps a code to itself with representation 1.
      SessionInitPacket.AddTypeRepresentation((short)10, (short)1, (short)10, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)11, (short)1, (short)11, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)40, (short)1, (short)40, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)41, (short)1, (short)41, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)117, (short)1, (short)117, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)120, (short)1, (short)120, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)290, (short)1, (short)290, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)291, (short)1, (short)291, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)292, (short)1, (short)292, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)293, (short)1, (short)293, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)294, (short)1, (short)294, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)298, (short)1, (short)298, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)299, (short)1, (short)299, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)300, (short)1, (short)300, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)301, (short)1, (short)301, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)302, (short)1, (short)302, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)303, (short)1, (short)303, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)304, (short)1, (short)304, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)305, (short)1, (short)305, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)306, (short)1, (short)306, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)307, (short)1, (short)307, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)308, (short)1, (short)308, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)309, (short)1, (short)309, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)310, (short)1, (short)310, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)311, (short)1, (short)311, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)312, (short)1, (short)312, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)313, (short)1, (short)313, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)315, (short)1, (short)315, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)316, (short)1, (short)316, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)317, (short)1, (short)317, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)318, (short)1, (short)318, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)319, (short)1, (short)319, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)320, (short)1, (short)320, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)321, (short)1, (short)321, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)322, (short)1, (short)322, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)323, (short)1, (short)323, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)327, (short)1, (short)327, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)328, (short)1, (short)328, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)329, (short)1, (short)329, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)331, (short)1, (short)331, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)333, (short)1, (short)333, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)334, (short)1, (short)334, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)335, (short)1, (short)335, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)336, (short)1, (short)336, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)337, (short)1, (short)337, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)338, (short)1, (short)338, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)339, (short)1, (short)339, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)340, (short)1, (short)340, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)341, (short)1, (short)341, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)342, (short)1, (short)342, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)343, (short)1, (short)343, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)344, (short)1, (short)344, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)345, (short)1, (short)345, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)346, (short)1, (short)346, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)348, (short)1, (short)348, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)349, (short)1, (short)349, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)354, (short)1, (short)354, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)355, (short)1, (short)355, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)359, (short)1, (short)359, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)363, (short)1, (short)363, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)380, (short)1, (short)380, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)381, (short)1, (short)381, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)382, (short)1, (short)382, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)383, (short)1, (short)383, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)384, (short)1, (short)384, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)385, (short)1, (short)385, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)386, (short)1, (short)386, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)387, (short)1, (short)387, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)388, (short)1, (short)388, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)389, (short)1, (short)389, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)390, (short)1, (short)390, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)391, (short)1, (short)391, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)393, (short)1, (short)393, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)394, (short)1, (short)394, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)395, (short)1, (short)395, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)396, (short)1, (short)396, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)397, (short)1, (short)397, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)398, (short)1, (short)398, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)399, (short)1, (short)399, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)400, (short)1, (short)400, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)401, (short)1, (short)401, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)404, (short)1, (short)404, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)405, (short)1, (short)405, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)406, (short)1, (short)406, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)407, (short)1, (short)407, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)413, (short)1, (short)413, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)414, (short)1, (short)414, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)415, (short)1, (short)415, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)416, (short)1, (short)416, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)417, (short)1, (short)417, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)418, (short)1, (short)418, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)419, (short)1, (short)419, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)420, (short)1, (short)420, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)421, (short)1, (short)421, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)422, (short)1, (short)422, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)423, (short)1, (short)423, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)424, (short)1, (short)424, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)425, (short)1, (short)425, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)426, (short)1, (short)426, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)427, (short)1, (short)427, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)429, (short)1, (short)429, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)430, (short)1, (short)430, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)431, (short)1, (short)431, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)432, (short)1, (short)432, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)433, (short)1, (short)433, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)449, (short)1, (short)449, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)450, (short)1, (short)450, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)454, (short)1, (short)454, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)455, (short)1, (short)455, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)456, (short)1, (short)456, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)457, (short)1, (short)457, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)458, (short)1, (short)458, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)459, (short)1, (short)459, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)460, (short)1, (short)460, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)461, (short)1, (short)461, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)462, (short)1, (short)462, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)463, (short)1, (short)463, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)466, (short)1, (short)466, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)467, (short)1, (short)467, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)468, (short)1, (short)468, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)469, (short)1, (short)469, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)470, (short)1, (short)470, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)471, (short)1, (short)471, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)472, (short)1, (short)472, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)473, (short)1, (short)473, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)474, (short)1, (short)474, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)475, (short)1, (short)475, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)476, (short)1, (short)476, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)477, (short)1, (short)477, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)478, (short)1, (short)478, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)479, (short)1, (short)479, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)480, (short)1, (short)480, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)481, (short)1, (short)481, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)482, (short)1, (short)482, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)483, (short)1, (short)483, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)484, (short)1, (short)484, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)485, (short)1, (short)485, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)486, (short)1, (short)486, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)490, (short)1, (short)490, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)491, (short)1, (short)491, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)492, (short)1, (short)492, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)493, (short)1, (short)493, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)494, (short)1, (short)494, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)495, (short)1, (short)495, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)496, (short)1, (short)496, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)498, (short)1, (short)498, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)499, (short)1, (short)499, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)500, (short)1, (short)500, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)501, (short)1, (short)501, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)502, (short)1, (short)502, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)509, (short)1, (short)509, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)510, (short)1, (short)510, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)513, (short)1, (short)513, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)514, (short)1, (short)514, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)516, (short)1, (short)516, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)517, (short)1, (short)517, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)518, (short)1, (short)518, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)519, (short)1, (short)519, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)520, (short)1, (short)520, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)521, (short)1, (short)521, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)522, (short)1, (short)522, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)523, (short)1, (short)523, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)524, (short)1, (short)524, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)525, (short)1, (short)525, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)526, (short)1, (short)526, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)527, (short)1, (short)527, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)528, (short)1, (short)528, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)529, (short)1, (short)529, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)530, (short)1, (short)530, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)531, (short)1, (short)531, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)532, (short)1, (short)532, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)533, (short)1, (short)533, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)534, (short)1, (short)534, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)535, (short)1, (short)535, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)536, (short)1, (short)536, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)537, (short)1, (short)537, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)538, (short)1, (short)538, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)539, (short)1, (short)539, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)540, (short)1, (short)540, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)541, (short)1, (short)541, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)542, (short)1, (short)542, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)543, (short)1, (short)543, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)560, (short)1, (short)560, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)565, (short)1, (short)565, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)572, (short)1, (short)572, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)573, (short)1, (short)573, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)574, (short)1, (short)574, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)575, (short)1, (short)575, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)576, (short)1, (short)576, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)578, (short)1, (short)578, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)580, (short)1, (short)580, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)581, (short)1, (short)581, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)582, (short)1, (short)582, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)583, (short)1, (short)583, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)584, (short)1, (short)584, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)585, (short)1, (short)585, (short)1);
      // From here some codes map to a different converted type: 3 and 4 map to 2 with
      // representation 10, and 5 maps to 1.
      SessionInitPacket.AddTypeRepresentation((short)3, (short)0, (short)2, (short)10);
      SessionInitPacket.AddTypeRepresentation((short)4, (short)0, (short)2, (short)10);
      SessionInitPacket.AddTypeRepresentation((short)5, (short)0, (short)1, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)6, (short)0, (short)2, (short)10);
      SessionInitPacket.AddTypeRepresentation((short)7, (short)0, (short)2, (short)10);
      SessionInitPacket.AddTypeRepresentation((short)9, (short)0, (short)1, (short)1);
      // Codes passed with convertedType 0 take two slots each, the code then 0, and their
      // representation argument is not stored.
      SessionInitPacket.AddTypeRepresentation((short)13, (short)0, (short)0, (short)0);
      SessionInitPacket.AddTypeRepresentation((short)14, (short)0, (short)0, (short)0);
      SessionInitPacket.AddTypeRepresentation((short)15, (short)0, (short)23, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)16, (short)0, (short)0, (short)0);
      SessionInitPacket.AddTypeRepresentation((short)17, (short)0, (short)0, (short)0);
      SessionInitPacket.AddTypeRepresentation((short)18, (short)0, (short)0, (short)0);
      SessionInitPacket.AddTypeRepresentation((short)19, (short)0, (short)0, (short)0);
      SessionInitPacket.AddTypeRepresentation((short)20, (short)0, (short)0, (short)0);
      SessionInitPacket.AddTypeRepresentation((short)21, (short)0, (short)0, (short)0);
      SessionInitPacket.AddTypeRepresentation((short)22, (short)0, (short)0, (short)0);
      SessionInitPacket.AddTypeRepresentation((short)39, (short)0, (short)120, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)58, (short)0, (short)0, (short)0);
      SessionInitPacket.AddTypeRepresentation((short)68, (short)0, (short)2, (short)10);
      SessionInitPacket.AddTypeRepresentation((short)69, (short)0, (short)0, (short)0);
      SessionInitPacket.AddTypeRepresentation((short)70, (short)0, (short)0, (short)0);
      SessionInitPacket.AddTypeRepresentation((short)74, (short)0, (short)0, (short)0);
      SessionInitPacket.AddTypeRepresentation((short)76, (short)0, (short)0, (short)0);
      SessionInitPacket.AddTypeRepresentation((short)91, (short)0, (short)2, (short)10);
      SessionInitPacket.AddTypeRepresentation((short)94, (short)0, (short)1, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)95, (short)0, (short)23, (short)1);
      // Several codes can share one converted type: 96 and 97 both map to 96.
      SessionInitPacket.AddTypeRepresentation((short)96, (short)0, (short)96, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)97, (short)0, (short)96, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)100, (short)0, (short)100, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)101, (short)0, (short)101, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)102, (short)0, (short)102, (short)1);
      // 104 maps to 11, a code that is also registered above as an entry of its own.
      SessionInitPacket.AddTypeRepresentation((short)104, (short)0, (short)11, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)105, (short)0, (short)0, (short)0);
      SessionInitPacket.AddTypeRepresentation((short)106, (short)0, (short)106, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)108, (short)0, (short)109, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)109, (short)0, (short)109, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)110, (short)0, (short)111, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)111, (short)0, (short)111, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)112, (short)0, (short)112, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)113, (short)0, (short)113, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)114, (short)0, (short)114, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)115, (short)0, (short)115, (short)1);
      // 116 maps to 102, the same converted type that code 102 uses above.
      SessionInitPacket.AddTypeRepresentation((short)116, (short)0, (short)102, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)118, (short)0, (short)0, (short)0);
      SessionInitPacket.AddTypeRepresentation((short)119, (short)0, (short)0, (short)0);
      SessionInitPacket.AddTypeRepresentation((short)121, (short)0, (short)0, (short)0);
      SessionInitPacket.AddTypeRepresentation((short)122, (short)0, (short)0, (short)0);
      SessionInitPacket.AddTypeRepresentation((short)123, (short)0, (short)0, (short)0);
      SessionInitPacket.AddTypeRepresentation((short)136, (short)0, (short)0, (short)0);
      SessionInitPacket.AddTypeRepresentation((short)146, (short)0, (short)146, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)147, (short)0, (short)0, (short)0);
      SessionInitPacket.AddTypeRepresentation((short)152, (short)0, (short)2, (short)10);
      SessionInitPacket.AddTypeRepresentation((short)153, (short)0, (short)2, (short)10);
      SessionInitPacket.AddTypeRepresentation((short)154, (short)0, (short)2, (short)10);
      SessionInitPacket.AddTypeRepresentation((short)155, (short)0, (short)1, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)156, (short)0, (short)12, (short)10);
      SessionInitPacket.AddTypeRepresentation((short)172, (short)0, (short)2, (short)10);
      SessionInitPacket.AddTypeRepresentation((short)178, (short)0, (short)178, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)179, (short)0, (short)179, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)180, (short)0, (short)180, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)181, (short)0, (short)181, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)182, (short)0, (short)182, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)183, (short)0, (short)183, (short)1);
      // 184 maps to 12 with representation 10, as 156 does.
      SessionInitPacket.AddTypeRepresentation((short)184, (short)0, (short)12, (short)10);
      SessionInitPacket.AddTypeRepresentation((short)185, (short)0, (short)185, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)186, (short)0, (short)186, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)187, (short)0, (short)187, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)188, (short)0, (short)188, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)189, (short)0, (short)189, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)190, (short)0, (short)190, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)191, (short)0, (short)0, (short)0);
      SessionInitPacket.AddTypeRepresentation((short)192, (short)0, (short)0, (short)0);
      // 195, 196 and 197 map to 112, 113 and 114, which also appear above as entries of their own.
      SessionInitPacket.AddTypeRepresentation((short)195, (short)0, (short)112, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)196, (short)0, (short)113, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)197, (short)0, (short)114, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)208, (short)0, (short)208, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)209, (short)0, (short)0, (short)0);
      SessionInitPacket.AddTypeRepresentation((short)231, (short)0, (short)231, (short)1);
      // 232 shares converted type 231 with code 231.
      SessionInitPacket.AddTypeRepresentation((short)232, (short)0, (short)231, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)233, (short)0, (short)233, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)241, (short)0, (short)109, (short)1);
      // 515 is the last two-slot entry in the list.
      SessionInitPacket.AddTypeRepresentation((short)515, (short)0, (short)0, (short)0);
      // The remaining calls add codes after 515 in call order, not numeric order: 611 follows 616,
      // and 593 to 605 follow 611. Write sends them in exactly this sequence.
      SessionInitPacket.AddTypeRepresentation((short)590, (short)1, (short)590, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)591, (short)1, (short)591, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)592, (short)1, (short)592, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)613, (short)1, (short)613, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)614, (short)1, (short)614, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)615, (short)1, (short)615, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)616, (short)1, (short)616, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)611, (short)1, (short)611, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)593, (short)1, (short)593, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)594, (short)1, (short)594, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)595, (short)1, (short)595, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)596, (short)1, (short)596, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)597, (short)1, (short)597, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)598, (short)1, (short)598, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)599, (short)1, (short)599, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)600, (short)1, (short)600, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)601, (short)1, (short)601, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)602, (short)1, (short)602, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)603, (short)1, (short)603, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)604, (short)1, (short)604, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)605, (short)1, (short)605, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)622, (short)1, (short)622, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)623, (short)1, (short)623, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)624, (short)1, (short)624, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)625, (short)1, (short)625, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)626, (short)1, (short)626, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)627, (short)1, (short)627, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)628, (short)1, (short)628, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)629, (short)1, (short)629, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)630, (short)1, (short)630, (short)1);
      SessionInitPacket.AddTypeRepresentation((short)631, (short)1, (short)631, (short)1);
      // This last four-slot entry ends in 0, and Write's inclusive loop sends one more zero after
      // it.
      SessionInitPacket.AddTypeRepresentation((short)632, (short)1, (short)632, (short)1);
    }
  }
}
