using System;
using System.Collections;
using System.Runtime.InteropServices;
using Devart.Cryptography;
using Devart.Common;

namespace Devart.Security
{
  /// <summary>
  /// Represents a distinguished name from X.509 standard.
  /// </summary>
  internal class DistinguishedName
  {
    #region Fields

    /// <summary>
    /// An array of distinguished name components.
    /// </summary>
    private System.Collections.ArrayList components;
    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the DistinguishedName class.
    /// </summary>
    public DistinguishedName()
    {
      // Components are stored untyped. The indexer and FindIndexByName cast each one back to
      // StringPair.
      this.components = new System.Collections.ArrayList();
    }

    /// <summary>
    /// Initializes a new instance of the DistinguishedName class using a structure from the X.509 standard.
    /// </summary>
    /// <param name="blob">CERT NAME BLOB.</param>
    internal DistinguishedName(CertNameInfo blob) : this()
    {
      this.DecodeName(blob);
    }

    /// <summary>
    /// Initializes a new instance of the DistinguishedName class using a structure from the X.509 standard.
    /// </summary>
    /// <param name="ptr">A pointer to encoded CERT NAME BLOB.</param>
    /// <param name="dataLength">The length of the name.</param>
    internal DistinguishedName(System.IntPtr ptr, int dataLength) : this()
    {
      int length = 0;

      // The first call passes no output buffer and only reports the size it needs in length.
      CryptoApi.CryptDecodeObjectEx(65537, new System.IntPtr(20), ptr, dataLength, 0, System.IntPtr.Zero, ref length);

      // A size of zero or less means the name could not be decoded.
      if (length <= 0)
        throw new CertificateException("Unable to decode the name of the certificate.");
      System.IntPtr name = FcRuntime.AllocHGlobal(length);
      if (CryptoApi.CryptDecodeObjectEx(65537, new System.IntPtr(20), ptr, dataLength, 0,
        name, ref length) == 0)
        throw new CertificateException("Unable to decode the name of the certificate.");

      try
      {
        // The decoded structure points into this same unmanaged buffer, so it must be fully read
        // before the finally block frees it. DecodeName copies every string into managed memory.
        CertNameInfo blob = (CertNameInfo)System.Runtime.InteropServices.Marshal.PtrToStructure(name, typeof(CertNameInfo));

        this.DecodeName(blob);
      }
      catch (CertificateException e)
      {
        // Errors already of type CertificateException pass through unwrapped. Any other failure is
        // wrapped, with the original kept as the inner exception.
        throw e;
      }
      catch (System.Exception e)
      {
        throw new CertificateException("Could not get the certificate distinguished name.", e);
      }
      finally
      {
        if (name != System.IntPtr.Zero)
          FcRuntime.FreeHGlobal(name);
      }
    }

    /// <summary>
    /// Fills the collection using a structure from the X.509 standard.
    /// </summary>
    /// <param name="blob">CERT NAME BLOB.</param>
    private void DecodeName(CertNameInfo blob)
    {
      // A name with no RDNs throws, so both decoding constructors reject an empty name.
      if (blob.cRDN <= 0)
        throw new CertificateException("Certificate does not have a subject relative distinguished name.");

      for (int i = 0; i < blob.cRDN; i++)
      {
        // The native RDN array is walked by hand. Element i starts i struct sizes past the base
        // pointer, computed in 64 bits so no address is truncated.
        CertRdn rdn = (CertRdn)System.Runtime.InteropServices.Marshal.PtrToStructure(new System.IntPtr(((System.IntPtr)blob.rdn).ToInt64() +
            i * System.Runtime.InteropServices.Marshal.SizeOf(typeof(CertRdn))),
            typeof(CertRdn));

        for (int j = 0; j < rdn.cRDNAttr; j++)
        {
          CertRdnAttr attr = (CertRdnAttr)System.Runtime.InteropServices.Marshal.PtrToStructure(
            new System.IntPtr(((System.IntPtr)rdn.rgRDNAttr).ToInt64() +
                j * System.Runtime.InteropServices.Marshal.SizeOf(typeof(CertRdnAttr))),
            typeof(CertRdnAttr));

          // Attributes of all RDNs are flattened into one list in encoding order, so multi-valued
          // RDN grouping is lost. Each attribute becomes an object identifier plus a value read as
          // a UTF-16 string.
          this.components.Add(new StringPair(FcRuntime.PtrToStringAnsi(attr.pszObjId),
            System.Runtime.InteropServices.Marshal.PtrToStringUni(attr.pwszValue)));
        }
      }
    }
    #endregion

    #region Methods

    /// <summary>
    /// Adds a distinguished name component to the end of the collection.
    /// </summary>
    /// <param name="value">The value of the distinguished name component to add to the end of the collection.</param>
    /// <returns>The index at which the component was added.</returns>
    public int Add(StringPair value)
    {
      return this.components.Add(value);
    }

    /// <summary>
    /// Gets or sets a property value of collection.
    /// </summary>
    /// <param name="index">Index in collection.</param>
    /// <returns>The component at the specified index.</returns>
    public StringPair this[int index]
    {
      get
      {
        // An index outside 0 to Count - 1 throws ArgumentOutOfRangeException from ArrayList.
        return (StringPair)this.components[index];
      }
      set
      {
        this.components[index] = value;
      }
    }

    /// <summary>
    /// Determines the number of a distinguished name components in the collection.
    /// </summary>
    public int Count
    {
      get { return this.components.Count; }
    }

    /// <summary>
    /// Clears the collection of all elements.
    /// </summary>
    public void Clear()
    {
      this.components.Clear();
    }

    /// <summary>
    /// Checks if an element within the collection.
    /// </summary>
    /// <param name="value">The value to find.</param>
    /// <returns><c>true</c> if the element is found.</returns>
    public bool Contains(StringPair value)
    {
      // Contains, IndexOf and Remove depend on how StringPair implements Equals.
      return this.components.Contains(value);
    }

    /// <summary>
    /// Returns the index of an element within the collection.
    /// </summary>
    /// <param name="value">The value to find.</param>
    /// <returns>The index of the element, or -1.</returns>
    public int IndexOf(StringPair value)
    {
      return this.components.IndexOf(value);
    }

    /// <summary>
    /// Finds and returns the index of a distinguished name component in a current collection using specified object identifier.
    /// </summary>
    /// <param name="objectIdentifier">The object identifier.</param>
    /// <returns>The index of the component, or -1.</returns>
    public int FindIndexByName(string objectIdentifier)
    {
      // Returns only the first match, using exact, case-sensitive comparison. A name that repeats
      // an identifier needs a manual scan to find the later ones.
      for (int i = 0; i < this.components.Count; i++)
        if (((StringPair)this.components[i]).FirstPart == objectIdentifier)
          return i;
      return -1;
    }

    /// <summary>
    /// Inserts an element into the collection at the specified index.
    /// </summary>
    /// <param name="index">The index of the location where the element is to be inserted.</param>
    /// <param name="value">The value of the distinguished name component to be inserted.</param>
    public void Insert(int index, StringPair value)
    {
      this.components.Insert(index, value);
    }

    /// <summary>
    /// Removes the first occurrence of a specific element from the collection.
    /// </summary>
    /// <param name="value">The value of component to remove from the collection.</param>
    public void Remove(StringPair value)
    {
      this.components.Remove(value);
    }

    /// <summary>
    /// Removes the element at the specified index of the collection.
    /// </summary>
    /// <param name="index">The zero-based index of the element to remove.</param>
    public void RemoveAt(int index)
    {
      this.components.RemoveAt(index);
    }
    #endregion
  }
}
