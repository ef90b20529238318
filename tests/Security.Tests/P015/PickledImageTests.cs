using System;
using Devart.Data.Oracle;
using Xunit;

namespace Security.Tests.P015
{
  /// <summary>
  /// The length-prefixed pickled image that XMLTYPE values travel in (LengthPrefixedCodec, which
  /// XmlValue and XmlTypeCodec use): the 0x85 0x01 prefix, the one- or five-byte length that
  /// counts the prefix and itself, and the payload back.
  /// </summary>
  public class PickledImageTests
  {
    [Fact]
    public void ImagesCarryTheirLengthInTheShortOrLongFormAndComeBack()
    {
      var codec = new LengthPrefixedCodec(null, null);
      foreach (int size in new[] { 100, 242, 243, 300 })
      {
        byte[] payload = new byte[size];
        new Random(size).NextBytes(payload);
        byte[] image = codec.Serialize(payload);
        Assert.Equal(0x85, image[0]);
        Assert.Equal(0x01, image[1]);
        if (size <= 242)
        {
          Assert.Equal(size + 3, image[2]);
          Assert.Equal(size + 3, image.Length);
        }
        else
        {
          Assert.Equal(254, image[2]);
          Assert.Equal(new byte[] { 0, 0, (byte)((size + 7) >> 8), (byte)(size + 7) }, new ArraySegment<byte>(image, 3, 4));
          Assert.Equal(size + 7, image.Length);
        }
        Assert.Equal(payload, (byte[])codec.Deserialize(image));
      }
      Assert.Null(codec.Deserialize(new byte[0]));
    }
  }
}
