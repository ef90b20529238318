/*
 * Declares value structs of integers and native pointers, whose field order is their memory layout
 * because C# structs are sequential by default, plus small enums for key kind, transform mode and
 * provider type.
 */
namespace Devart.Cryptography
{
	internal struct NativeDescriptor
	{
		public int Value1;
		public int Value2;
		public int Value3;
		public System.IntPtr Pointer;
	}
	/// <summary>
	/// Two bytes, a short and an int pack into 8 bytes with no padding.
	/// </summary>
	internal struct BlobHeader
	{
		public byte Type;
		public byte Version;
		public short Reserved;
		public int KeyAlgorithm;
	}
	internal interface MessageAuthenticator
	{
		void Reset();
		byte[] ComputeHash(byte[] data);
		int BlockSize { get; }
	}
	internal enum TransformMode
	{
		Mode1 = 1,
		Mode0 = 0,
	}
	/// <summary>
	/// RsaFull 1 and RsaAes 24 equal the Windows CryptoAPI PROV_RSA_FULL and PROV_RSA_AES provider
	/// type numbers.
	/// </summary>
	internal enum ProviderType
	{
		RsaFull = 1,
		RsaAes = 24,
	}
	internal enum KeyKind
	{
		Kind0 = 0,
		Kind1 = 1,
	}
	internal struct DataBlob
	{
		public int Size;
		public System.IntPtr Data;
	}
	internal struct NativeParameters
	{
		public int Value1;
		public System.IntPtr Pointer1;
		public int Value2;
		public System.IntPtr Pointer2;
		public System.IntPtr Pointer3;
	}
	internal struct IntegerBlob
	{
		public int Size;
		public System.IntPtr Data;
	}
	internal struct NativeKeyHeader
	{
		public int Value1;
		public int Value2;
		public int Value3;
		public int Value4;
		public System.IntPtr Pointer;
	}
	internal struct SecurityBuffer
	{
		public int Size;
		public int Type;
		public System.IntPtr Data;
	}
}
