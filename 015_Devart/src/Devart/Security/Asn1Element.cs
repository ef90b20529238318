using System;
using System.Collections.Generic;

namespace Devart.Security
{
  /// <summary>
  /// ASN1 data.
  /// </summary>
  internal sealed class Asn1Element
  {
    #region enum ASN1ObjectType

    /// <summary>
    /// A type of ASN.1 structure that represents the object.
    /// </summary>
    public enum ASN1ObjectType
    {
      None              = 0x00,
      Boolean           = 0x01,
      Integer           = 0x02,
      BitString         = 0x03,
      OctetString       = 0x04,
      Null              = 0x05,
      ObjectIdentifier  = 0x06,
      Real              = 0x09,
      /// <summary>
      /// Tag values are whole first bytes, so SEQUENCE and SET carry the constructed bit 0x20.
      /// Parse rejects any byte not listed here, including context-specific tags.
      /// </summary>
      Sequence          = 0x30,
      Set               = 0x31,
    }

    #endregion

    /// <summary>
    /// The maximum length of the DER structure.
    /// </summary>
    private static readonly long m_maxDERSize = 0x100000000 / 2 - 1;

    /// <summary>
    /// The byte array of the DER structure.
    /// </summary>
    private readonly byte[] m_buf;

    /// <summary>
    /// DER type of ASN.1 structure.
    /// </summary>
    private ASN1ObjectType m_type;

    /// <summary>
    /// Offset to the begining of ASN.1 object inside the byte array.
    /// </summary>
    private int m_objectOffset;

    /// <summary>
    /// Total length of ASN.1 structure.
    /// </summary>
    private int m_objectLength;
    
    /// <summary>
    /// Body length of ASN.1 structure.
    /// </summary>
    private int m_contentLength;


    /// <summary>
    /// Sub-objects of constructed DER struct.
    /// </summary>
    private readonly List<Asn1Element> m_children = new List<Asn1Element>();

    /// <summary>
    /// Initializes a new instance of the <b>Asn1Element</b> class.
    /// </summary>
    /// <param name="buf">The Byte string is parsing DER..</param>
    /// <param name="offset">The start position of the structure.</param>
    /// <param name="startLength">The start position of the body data.</param>
    /// <param name="contentLength">The length of the body data.</param>
    /// <param name="type">DER Nob format.</param>
    private Asn1Element(byte[] buf, int offset, int startLength,
      int contentLength, ASN1ObjectType type)
    {
      m_buf = buf;
      this.Tag = type;
      this.TagOffset = offset;
      // ValueOffset holds the content length and ValueLength the total of tag, length bytes and
      // content. Example: tag at 10, one length byte, content at 12 with 5 bytes gives ValueOffset
      // 5 and ValueLength 7.
      this.ValueOffset = contentLength;
      this.ValueLength = contentLength + (startLength - offset);

      // Only SEQUENCE and BIT STRING are split into children. Every other tag, SET included, stays
      // a leaf that is read through GetContent.
      if (type == ASN1ObjectType.Sequence
        || type == ASN1ObjectType.BitString)
      {
        int next = startLength;
        int len = contentLength;
        if(type == ASN1ObjectType.BitString)
        {
          // Skip unused bits octet for bit string object
          if(buf[startLength] != 0x0)
          {
            // A BIT STRING is parsed further only when its first content byte is zero, because the
            // bytes after it are then read as whole DER elements.
            throw new Exception("Invalid ASN.1 structure: BIT STRING contains the number of unused bits.");
          }
          next++;
          len--;
        }
        
        // Each child is parsed against the bytes left in this element only. A child that claims
        // more than that throws instead of reading into a sibling.
        while (next < startLength + contentLength)
        {
          Asn1Element obj = Parse(buf, next, len);
          // Advancing by the child's total length lands on the next sibling's tag byte. The loop
          // ends once this element's content is used up.
          next = obj.TagOffset + obj.ValueLength;

          // Update next length
          len = contentLength - (next - startLength);

          // Children keep encoding order, and the whole subtree is parsed here, so recursion depth
          // follows nesting depth.
          m_children.Add(obj);
        }
      }
    }

    /// <summary>
    /// Gets the type of ASN.1 structure.
    /// </summary>
    public ASN1ObjectType Tag
    {
      get { return m_type; }
      private set { m_type = value; }
    }

    /// <summary>
    /// Gets the offset to the ASN.1 structure.
    /// </summary>
    public int TagOffset
    {
      get { return m_objectOffset; }
      private set { m_objectOffset = value; }
    }

    /// <summary>
    /// Gets the total length of ASN.1 structure.
    /// </summary>
    public int ValueLength
    {
      get { return m_objectLength; }
      private set { m_objectLength = value; }
    }

    /// <summary>
    /// Gets the length of body ASN.1 structure.
    /// </summary>
    public int ValueOffset
    {
      get { return m_contentLength; }
      private set { m_contentLength = value; }
    }

    /// <summary>
    /// Gets the subnodes of this ASN.1 structure.
    /// </summary>
    /// <returns>The subnodes of ASN.1 structure.</returns>
    public List<Asn1Element> Children
    {
      get { return m_children; }
    }

    /// <summary>
    /// Gets the byte array of the body data..
    /// </summary>
    /// <returns>Body of byte elements of DER structure.</returns>
    public byte[] GetContent()
    {
      int len = this.ValueOffset;
      // Total length minus content length is the header size, so this points at the first content
      // byte.
      int offset = this.TagOffset + (this.ValueLength - this.ValueOffset);

      if (this.Tag == ASN1ObjectType.Integer)
      {
        // A DER INTEGER gets a leading zero byte when its top bit would otherwise be set. Dropping
        // one such byte gives the unsigned magnitude: 02 02 00 80 returns the single byte 80.
        if (m_buf[offset] == 0x0)
        {
          offset++;
          len--;
        }
      }

      byte[] ret = new byte[len];
      Buffer.BlockCopy(m_buf, offset, ret, 0, len);
      return ret;
    }

    /// <summary>
    /// Gets the entire raw ASN.1 object data.
    /// </summary>
    /// <returns>ASN.1 structure element</returns>
    public byte[] GetEncodedBytes()
    {
      // Returns a new array with tag, length bytes and content, so changes to it never reach the
      // parsed buffer.
      byte[] ret = new byte[ValueLength];
      Buffer.BlockCopy(m_buf, this.TagOffset, ret, 0, this.ValueLength);

      return ret;
    }

    /// <summary>
    /// Parsing a byte array with a DER.
    /// </summary>
    /// <param name="image">The Byte string is parsing DER.</param>
    /// <returns>Return the ASN object element.</returns>
    public static Asn1Element Parse(byte[] image)
    {
      if (image == null)
        throw new ArgumentNullException("image");
      // Only the first element is read. Bytes after it in the array are not examined.
      return Parse(image, 0, image.Length);
    }

    /// <summary>
    /// Parsing a byte array with a DER.
    /// </summary>
    /// <param name="image">The Byte string is parsing DER.</param>
    /// <param name="offset">Location of the tree structure.</param>
    /// <param name="length">The available length of the ASN.1 structure.</param>
    /// <returns>Return the ASN object element.</returns>
    public static Asn1Element Parse(byte[] image, int offset, int length)
    {
      if (image == null)
        throw new ArgumentNullException("image");
      if (offset < 0)
        throw new ArgumentOutOfRangeException("offset");
      // An element takes at least two bytes: one tag byte and one length byte.
      if (length < 2)
        throw new ArgumentOutOfRangeException("length");

      // Keeps the window inside the array so the header reads below stay in bounds.
      if (length > image.Length - offset)
        throw new Exception("Invalid ASN.1 structure.");
      int temp = offset;


      // The tag is a single byte, and it must be a value defined in ASN1ObjectType.
      ASN1ObjectType objtType = (ASN1ObjectType)image[temp++];
      if (!Enum.IsDefined(typeof(ASN1ObjectType), objtType))
        throw new Exception("Invalid object tag.");

      int contentLength = GetLength(image, ref temp);

      // Content must fit in what is left of the window after the header. The header size is temp
      // minus offset.
      if (contentLength > (length - (temp - offset)))
        throw new Exception("Invalid ASN.1 structure.");

      return new Asn1Element(image, offset, temp, contentLength, objtType);
    }

    /// <summary>
    /// Get the offset as a length.
    /// </summary>
    /// <param name="image">ASN array.</param>
    /// <param name="index">The index of the initial array type that the length in DER.</param>
    /// <returns>The length of the structure DER.</returns>
    private static int GetLength(byte[] image, ref int index)
    {
      long temp = 0;
      
      // The length byte must exist after the tag byte.
      if (index >= image.Length)
        throw new Exception("Invalid ASN.1: Unexpected object length.");
      
      // Reserved length
      if (image[index] == 0x80)
        throw new Exception("Invalid ASN.1: Unsupported  object of indefinite length.");

      // The determination of the final byte length by 0x80 as a short structure.
      if (image[index] < 0x80)
      {
        // Short form: a byte below 0x80 is the length itself, so 05 means five content bytes.
        temp = image[index++];
      }
      // If the most significant bit is one in the case of a long structure and assume the remaining bits is the length of the type.
      else
      {
        // Long form: the low seven bits count the big-endian length bytes that follow. Example: 82
        // 01 2C gives 0x012C = 300.
        int length = image[index++] & 0x7F;

        // X.509 Certificate supports up to 4 bytes = 32bits
        if (length > 4)
          throw new Exception("Invalid ASN.1: Unexpected object length.");

        // It is not predictable length of the DER structures.
        if (index + length > image.Length)
          throw new Exception("Invalid ASN.1: Unexpected object length.");
        else
        {
          while ((length--) > 0)
          {
            temp <<= 8;
            temp |= image[index++];
          }

          // The limit is 0x7FFFFFFF, equal to int.MaxValue, so the int cast below never overflows.
          // Four length bytes can reach 0xFFFFFFFF, which is rejected here.
          if (temp > m_maxDERSize)
          {
            throw new Exception("Invalid ASN.1: Unexpected object length.");
          }
        }
      }

      return (int)temp;
    }
    
  }
}
