/*
 * Holds process-wide settings for the Oracle network layer, along with protocol code constants,
 * charset width rules, error helpers, a connection-string value extractor and cached descriptions
 * of the client machine, user, application and process. All state is static, so a setter such as
 * PacketBufferSize affects every connection created afterwards; for example, TcpConnection reads
 * packetBufferSizeValue when it builds a socket. Each identity property computes its value on
 * first read and returns the cached string from then on. If the environment query throws, the
 * property caches a fixed placeholder instead.
 */
using System;
using System.Text;
using System.Security.Cryptography.X509Certificates;

namespace Devart.Data.Oracle
{
  internal static class OracleHelper
  {
    private static string machineName;
    private static string qualifiedMachineName;
    private static string userName;
    private static string applicationName;
    private static string processThreadId;

    internal const int DefaultLimit = 1000;
    internal const int DefaultLimit2 = 1000;

    internal const int PacketConnect = 1;
    internal const int PacketAccept = 2;
    internal const int PacketAck = 3;
    internal const int PacketRefuse = 4;
    internal const int PacketRedirect = 5;
    internal const int PacketData = 6;
    internal const int PacketNull = 7;
    internal const int PacketAbort = 9;
    internal const int PacketResend = 11;
    internal const int PacketMarker = 12;
    internal const int PacketAttention = 13;
    internal const int PacketControl = 14;
    internal const int PacketType19 = 19;

    internal const int MessageProtocol = 1;
    internal const int MessageDataTypes = 2;
    internal const int MessageFunction = 3;
    internal const int MessageError = 4;
    internal const int MessageRowHeader = 6;
    internal const int MessageRowData = 7;
    internal const int MessageParameter = 8;
    internal const int MessageStatus = 9;
    internal const int MessageIoVector = 11;
    internal const int MessageLobData = 12;
    internal const int MessageWarning = 13;
    internal const int MessageDescribe = 14;
    internal const int MessagePiggyback = 15;
    internal const int MessageCode16 = 16;
    internal const int MessageCode17 = 17;
    internal const int MessageCode19 = 19;
    internal const int MessageCode21 = 21;
    internal const int MessageCode23 = 23;
    internal const int MessageCode27 = 27;

    internal const int FunctionCode1 = 1;
    internal const int FunctionCode222 = 222;
    internal const int FunctionCode2 = 2;
    internal const int FunctionCode4 = 4;
    internal const int FunctionCode5 = 5;
    internal const int FunctionCode8 = 8;
    internal const int FunctionCode9 = 9;
    internal const int FunctionCode12 = 12;
    internal const int FunctionCode13 = 13;
    internal const int FunctionCode14 = 14;
    internal const int FunctionCode15 = 15;
    internal const int FunctionCode20 = 20;
    internal const int FunctionCode43 = 43;
    internal const int FunctionCode58 = 58;
    internal const int FunctionCode59 = 59;
    internal const int FunctionCode67 = 67;
    internal const int FunctionCode71 = 71;
    internal const int FunctionCode74 = 74;
    internal const int FunctionCode78 = 78;
    internal const int FunctionCode81 = 81;
    internal const int FunctionCode82 = 82;
    internal const int FunctionCode92 = 92;
    internal const int FunctionCode94 = 94;
    internal const int FunctionCode96 = 96;
    internal const int FunctionCode98 = 98;
    internal const int FunctionCode103 = 103;
    internal const int FunctionCode104 = 104;
    internal const int FunctionCode105 = 105;
    internal const int FunctionCode107 = 107;
    internal const int FunctionCode115 = 115;
    internal const int FunctionCode118 = 118;
    internal const int FunctionCode119 = 119;
    internal const int FunctionCode120 = 120;
    internal const int FunctionCode125 = 125;
    internal const int FunctionCode135 = 135;
    internal const int FunctionCode147 = 147;

    internal const int OptionFlag1 = 1;
    internal const int OptionFlag8 = 8;
    internal const int OptionFlag16 = 16;
    internal const int OptionFlag32 = 32;
    internal const int OptionFlag64 = 64;
    internal const int OptionFlag128 = 128;
    internal const int OptionFlag256 = 256;
    internal const int OptionFlag512 = 512;
    internal const int OptionFlag1024 = 1024;
    internal const int OptionFlag32768 = 32768;

    internal const int ModeFlag1 = 1;
    internal const int ModeFlag2 = 2;
    internal const int ModeFlag4 = 4;
    internal const int ModeFlag8 = 8;

    internal const int Us7AsciiCharsetId = 1;
    internal const int We8Iso8859P1CharsetId = 31;
    internal const int CharsetId171 = 171;
    internal const int CharsetId196 = 196;
    internal const int Al24UtfFssCharsetId = 870;
    internal const int Utf8CharsetId = 871;
    internal const int UtfeCharsetId = 872;
    internal const int Al32Utf8CharsetId = 873;
    internal const int Utf16CharsetId = 1000;
    internal const int Al16Utf16CharsetId = 2000;

    internal const int StateCode4 = 4;
    internal const int StateCode5 = 5;
    internal const int StateCode6 = 6;

    internal const byte TypeCode1 = 1;
    internal const byte TypeCode2 = 2;
    internal const byte TypeCode3 = 3;
    internal const byte TypeCode4 = 4;
    internal const byte TypeCode5 = 5;
    internal const byte TypeCode6 = 6;
    internal const byte TypeCode7 = 7;
    internal const byte TypeCode8 = 8;
    internal const byte TypeCode9 = 9;
    internal const byte TypeCode10 = 10;
    internal const byte TypeCode11 = 11;
    internal const byte TypeCode12 = 12;
    internal const byte TypeCode13 = 13;
    internal const byte TypeCode14 = 14;
    internal const byte TypeCode15 = 15;
    /// <summary>
    /// TypeCodeMax equals the largest TypeCode constant, so a range check against it admits
    /// TypeCode1 through TypeCode15.
    /// </summary>
    internal const byte TypeCodeMax = 15;

    internal const int Index7 = 7;
    internal const int Index8 = 8;
    internal const int Index9 = 9;
    internal const int Index10 = 10;
    internal const int Index11 = 11;
    internal const int Index12 = 12;
    internal const int Index13 = 13;
    internal const int Index14 = 14;
    internal const int Index15 = 15;
    internal const int Index16 = 16;
    internal const int Index17 = 17;
    internal const int Index18 = 18;
    internal const int Index19 = 19;
    internal const int Index20 = 20;
    internal const int Index21 = 21;
    /// <summary>
    /// IndexBase equals Index7, the first of the consecutive Index constants, so subtracting it
    /// turns Index7 to Index21 into offsets 0 to 14.
    /// </summary>
    internal const int IndexBase = 7;

    /// <summary>
    /// Backing fields for the public static properties below; every connection in the process
    /// shares them, and no locking guards them.
    /// </summary>
    internal static LogLevelOptions defaultTraceOptions = LogLevelOptions.Level1;
    internal static string connectionTag = null;
    /// <summary>
    /// Zero means no size was set, and TcpConnection then leaves the socket buffer sizes at their
    /// defaults. Once PacketBufferSize is assigned, the value lies between 800 and 65536.
    /// </summary>
    internal static int packetBufferSizeValue = 0;
    /// <summary>
    /// Derived from PacketBufferSize as the requested size capped at 8192; it stays 8192 until the
    /// property is first set.
    /// </summary>
    internal static int effectiveBufferSize = 8192;
    internal static int maxBufferSize = 32767;
    private static bool asyncEnabled = false;
    private static bool localFallbackEnabled = false;
    private static bool keepAliveEnabled = true;
    private static CharsetInfo clientCharset = CharsetInfo.Kind0;
    private static CharsetInfo serverCharset = CharsetInfo.Kind0;

    public static LogLevelOptions TraceOptions
    {
      get { return OracleHelper.defaultTraceOptions; }
      set { OracleHelper.defaultTraceOptions = value; }
    }

    public static string ConnectionTag
    {
      get { return OracleHelper.connectionTag; }
      set { OracleHelper.connectionTag = value; }
    }

    public static bool KeepAliveEnabled
    {
      set { OracleHelper.keepAliveEnabled = value; }
      get { return OracleHelper.keepAliveEnabled; }
    }

    public static CharsetInfo ClientCharset
    {
      set { OracleHelper.clientCharset = value; }
      get { return OracleHelper.clientCharset; }
    }

    public static CharsetInfo ServerCharset
    {
      set { OracleHelper.serverCharset = value; }
      get { return OracleHelper.serverCharset; }
    }

    /// <summary>
    /// Accepts 800 to 65536 inclusive and throws ArgumentOutOfRangeException otherwise, leaving
    /// both fields unchanged. The raw value is kept as given while the effective size is capped:
    /// 4096 gives 4096 for both, and 16384 keeps 16384 but sets the effective size to 8192.
    /// </summary>
    public static int PacketBufferSize
    {
      set
      {
        if (value < 800 || value > 65536)
          throw new System.ArgumentOutOfRangeException();
        OracleHelper.packetBufferSizeValue = value;
        if (OracleHelper.packetBufferSizeValue > 8192)
          OracleHelper.effectiveBufferSize = 8192;
        else
          OracleHelper.effectiveBufferSize = value;
      }
      get
      {
        return OracleHelper.packetBufferSizeValue;
      }
    }

    public static bool AsyncEnabled
    {
      set { OracleHelper.asyncEnabled = value; }
      get { return OracleHelper.asyncEnabled; }
    }

    public static bool LocalFallbackEnabled
    {
      set { OracleHelper.localFallbackEnabled = value; }
      get { return OracleHelper.localFallbackEnabled; }
    }

    internal static void ThrowUnknownError(int code)
    {
      // Appends the numeric code to the localized message, so code 1 yields the NETUnknownError
      // text followed by " 1". ThrowGenericError calls this with code 1.
      throw new System.Exception(ErrorMessages.GetString("NETUnknownError") + " " + code.ToString());
    }

    internal static void ThrowNetworkError(int code)
    {
      // A zero code is reported as ORA-12571 with its own message, instead of a generic network
      // error carrying code 0.
      if (code == 0)
        throw new OracleException(12571, ErrorMessages.GetString("ORA12571"));
      throw new OracleException(code, ErrorMessages.GetString("NETNetworkError") + " " + code.ToString());
    }

    /// <summary>
    /// True only for the four ids 870 to 873, which match Al24UtfFssCharsetId through
    /// Al32Utf8CharsetId above; the ids 1000 and 2000 return false.
    /// </summary>
    internal static bool IsUnicodeCharsetId(int charsetId)
    {
      switch (charsetId)
      {
        case 870:
        case 871:
        case 872:
        case 873:
          return true;
        default:
          return false;
      }
    }

    /// <summary>
    /// Picks the id by server version: 9000 or above gives Al32Utf8CharsetId (873), 8000 to 8999
    /// gives Utf8CharsetId (871), and anything lower gives Al24UtfFssCharsetId (870). For example,
    /// 8170 yields 871.
    /// </summary>
    internal static ushort GetUnicodeCharsetId(ushort version)
    {
      if ((int) version >= 9000)
        return 873;
      if ((int) version >= 8000)
        return 871;
      return 870;
    }

    /// <summary>
    /// Returns the most bytes one character can take in the given charset. Listed ids take their
    /// value from the cases; any other id counts as 1 byte below 800 and 2 bytes from 800 up, so 31
    /// gives 1 and 846 gives 2.
    /// </summary>
    internal static int GetMaxCharLength(ushort charsetId)
    {
      switch (charsetId)
      {
        case 830:
        case 831:
          return 3;
        case 854:
        case 860:
        case 861:
        case 863:
        case 1860:
        case 1863:
          return 4;
        case 1000:
        case 2000:
          return 2;
        case 870:
        case 871:
          return 3;
        case 872:
        case 873:
          return 4;
        default:
          if ((int) charsetId < 800)
            return 1;
          return 2;
      }
    }

    /// <summary>
    /// Returns the fewest bytes per character: 1 for every id below 1000, 4 for 1860 and 1863, and
    /// 2 for the rest, such as 1000 and 2000.
    /// </summary>
    internal static int GetMinCharLength(ushort charsetId)
    {
      if ((int) charsetId < 1000)
        return 1;
      if ((int) charsetId == 1860 || (int) charsetId == 1863)
        return 4;
      return 2;
    }

    /// <summary>
    /// Compares the two helpers above: 1000 gives 2 and 2, so true; 871 gives 3 and 1, so false; 31
    /// gives 1 and 1, so true.
    /// </summary>
    internal static bool HasFixedCharLength(ushort charsetId)
    {
      return OracleHelper.GetMaxCharLength(charsetId) == OracleHelper.GetMinCharLength(charsetId);
    }

    /// <summary>
    /// Multibyte encodings report the encoding's worst case for one character, an upper bound
    /// rather than a typical width.
    /// </summary>
    internal static int GetCharByteCount(Encoding encoding)
    {
      if (encoding.IsSingleByte)
        return 1;
      return encoding.GetMaxByteCount(1);
    }

    internal static void ThrowGenericError()
    {
      OracleHelper.ThrowUnknownError(1);
    }

    /// <summary>
    /// Searches an upper-cased copy of text for key and returns the trimmed text after the
    /// following '=', up to the next ')' or NUL, or "" when no match is found. Only the search uses
    /// the upper-cased copy, so key must already be upper case to match, and the value keeps its
    /// original case. Example: "(HOST = db1)" with key "HOST" finds the key at index 1, skips the
    /// space, passes '=', stops at ')' and returns "db1".
    /// </summary>
    internal static string ExtractConnectionValue(string text, string key)
    {
      string result = "";
      int position = 0;
      while (position < text.Length)
      {
        position = text.ToUpper().IndexOf(key, position);
        if (position <= 0)
          return "";
        position += key.Length;
        // Skips spaces (character code 32) between the key and the equals sign (code 61).
        for (; position < text.Length && (int) text[position] == 32; ++position)
        {
        }
        // If no '=' follows this occurrence, the outer loop searches again from just past it.
        if (position < text.Length && (int) text[position] == 61)
        {
          ++position;
          int end = position;
          // The value ends at ')' (code 41), at a NUL character, or at the end of the text.
          for (; end < text.Length && (int) text[end] != 41 && (int) text[end] != 0; ++end)
          {
          }
          result = text.Substring(position, end - position).Trim();
          break;
        }
      }
      return result;
    }

    /// <summary>
    /// Exchanges the two low bytes and ignores higher bits: 0x1234 becomes 0x3412, and 0x12345
    /// becomes 0x4523.
    /// </summary>
    internal static ushort SwapUInt16Bytes(int value)
    {
      int lowByte = value & 0xff;
      value >>= 8;
      return (ushort) ((uint) (lowByte << 8) | (uint) (value & (int) byte.MaxValue));
    }

    internal static uint SwapUInt32Bytes(uint value)
    {
      uint result = 0U;
      for (int index = 0; index <= 2; ++index)
      {
        result |= value & (uint) byte.MaxValue;
        value >>= 8;
        result <<= 8;
      }
      return result;
    }

    /// <summary>
    /// Caches the first result. A null or empty Environment.MachineName, or an exception, yields
    /// "UNKNOWN", so this property never returns null or "".
    /// </summary>
    internal static string MachineName
    {
      get
      {
        if (OracleHelper.machineName != null)
          return OracleHelper.machineName;
        try
        {
          OracleHelper.machineName = Environment.MachineName;
          if (OracleHelper.machineName == null || !(OracleHelper.machineName != ""))
            OracleHelper.machineName = "UNKNOWN";
        }
        catch
        {
          OracleHelper.machineName = "UNKNOWN";
        }
        return OracleHelper.machineName;
      }
    }

    /// <summary>
    /// Prefixes the machine name with the user's domain and a backslash when a domain is available,
    /// as in DOMAIN\HOST01. An exception caches "UNKNOWN".
    /// </summary>
    internal static string QualifiedMachineName
    {
      get
      {
        if (OracleHelper.qualifiedMachineName != null)
          return OracleHelper.qualifiedMachineName;
        try
        {
          OracleHelper.qualifiedMachineName = OracleHelper.MachineName;
          // MachineName never returns an empty string, so this branch runs whenever that property
          // succeeds.
          if (OracleHelper.qualifiedMachineName != "")
          {
            string str = Environment.UserDomainName;
            if (str == null)
              str = "";
            if (str != "")
              OracleHelper.qualifiedMachineName = str + "\\" + OracleHelper.qualifiedMachineName;
          }
        }
        catch
        {
          OracleHelper.qualifiedMachineName = "UNKNOWN";
        }
        return OracleHelper.qualifiedMachineName;
      }
    }

    /// <summary>
    /// Cached like MachineName, with "Unknown" as the fallback for null, empty or failing lookups.
    /// </summary>
    internal static string UserName
    {
      get
      {
        if (OracleHelper.userName != null)
          return OracleHelper.userName;
        try
        {
          OracleHelper.userName = Environment.UserName;
          if (OracleHelper.userName == null || !(OracleHelper.userName != ""))
            OracleHelper.userName = "Unknown";
        }
        catch
        {
          OracleHelper.userName = "Unknown";
        }
        return OracleHelper.userName;
      }
    }

    /// <summary>
    /// Caches the application domain's friendly name, keeping only the part after the last '/'; for
    /// example, "bin/app.exe" becomes "app.exe". An exception caches "Unknown".
    /// </summary>
    internal static string ApplicationName
    {
      get
      {
        if (OracleHelper.applicationName != null)
          return OracleHelper.applicationName;
        try
        {
          OracleHelper.applicationName = AppDomain.CurrentDomain.FriendlyName;
          if (OracleHelper.applicationName != null || !(OracleHelper.applicationName != ""))
          {
            int num = OracleHelper.applicationName.LastIndexOf("/");
            if (num >= 0)
              OracleHelper.applicationName = OracleHelper.applicationName.Substring(num + 1);
          }
          else
            OracleHelper.applicationName = "Unknown";
        }
        catch
        {
          OracleHelper.applicationName = "Unknown";
        }
        return OracleHelper.applicationName;
      }
    }

    /// <summary>
    /// Formats the process id and the managed thread id as "pid:tid", for example "4120:1". The
    /// string is cached on first read, so its thread id belongs to whichever thread read the
    /// property first. A failure caches "00000:00000".
    /// </summary>
    internal static string ProcessThreadId
    {
      get
      {
        if (OracleHelper.processThreadId != null)
          return OracleHelper.processThreadId;
        try
        {
          int id = System.Diagnostics.Process.GetCurrentProcess().Id;
          int managedThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
          OracleHelper.processThreadId = id.ToString() + ":" + managedThreadId.ToString();
        }
        catch
        {
          OracleHelper.processThreadId = "00000:00000";
        }
        return OracleHelper.processThreadId;
      }
    }
  }
}
