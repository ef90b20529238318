/*
 * Renders bytes as uppercase two-digit hex, with a space after each group of four bytes.
 */
using System.Text;

namespace Devart.Security.Ssh
{
  internal class HexFormatter
  {
    public static string ToHexString(byte[] data) {
      return HexFormatter.ToHexString(data, 0, data.Length);
    }

    public static string ToHexString(byte[] data, int offset, int count) {
      StringBuilder stringBuilder = new StringBuilder();
      for (int i = 0; i < count; i++) {
        stringBuilder.Append(data[offset + i].ToString("X2"));
        // The space follows every fourth byte, so five bytes give "01020304 05" and four bytes
        // give "01020304 " with a trailing space.
        if (i % 4 == 3) {
          stringBuilder.Append(' ');
        }
      }
      return stringBuilder.ToString();
    }
  }
}
