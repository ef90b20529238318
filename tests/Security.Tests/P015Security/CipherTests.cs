using System;
using System.Security.Cryptography;
using System.Text;
using Devart.Cryptography;
using Xunit;

namespace Security.Tests.P015Security
{
  // The provider's own ciphers and digests against the framework's on the same input.
  public class CipherTests
  {
    static readonly byte[] Data = Encoding.ASCII.GetBytes("The quick brown fox jumps over the lazy dog.....!!!"
      .Substring(0, 48));
    static byte[] Bytes(int n, int seed) { var b = new byte[n]; new Random(seed).NextBytes(b); return b; }

    static byte[] Run(ICryptoTransform t, byte[] input)
    {
      var output = new byte[input.Length];
      t.TransformBlock(input, 0, input.Length, output, 0);
      return output;
    }

    [Fact]
    public void TripleDesFastTransformMatchesFramework()
    {
      byte[] key = Bytes(24, 1), iv = Bytes(8, 2);
      var fw = new TripleDESCryptoServiceProvider { Mode = CipherMode.CBC, Padding = PaddingMode.None };
      byte[] expected = Run(fw.CreateEncryptor(key, iv), Data);
      TripleDesBase own = TripleDesBase.CreateInstance();
      Assert.Equal(expected, Run(own.CreateEncryptor(key, iv), Data));
      Assert.Equal(Data, Run(TripleDesBase.CreateInstance().CreateDecryptor(key, iv), expected));
      // a 16-byte key is K1|K2|K1, as the framework takes it
      byte[] key16 = Bytes(16, 3);
      Assert.Equal(Run(fw.CreateEncryptor(key16, iv), Data), Run(TripleDesBase.CreateInstance().CreateEncryptor(key16, iv), Data));
      Assert.Throws<NotSupportedException>(() => new TripleDes { Mode = CipherMode.ECB }.CreateEncryptor());
    }

    [Fact]
    public void DesBlockModesMatchFramework()
    {
      byte[] key = Bytes(8, 4), iv = Bytes(8, 5);
      Func<CipherMode, ICryptoTransform> fw = m => new DESCryptoServiceProvider { Mode = m, Padding = PaddingMode.None, FeedbackSize = 64 }.CreateEncryptor(key, iv);
      Func<SymmetricCipher> own = () => { var c = new SymmetricCipher(); c.b(key); c.IV = iv; return c; };
      byte[] cbc = Run(fw(CipherMode.CBC), Data);
      Assert.Equal(Run(fw(CipherMode.ECB), Data), Run(new EcbEncryptTransform(own()), Data));
      // CFB with full-block feedback from the framework's ECB (Mono's CFB is 8-bit)
      byte[] cfb = new byte[48], prev = (byte[])iv.Clone();
      for (int i = 0; i < 48; i += 8)
      {
        byte[] pad = Run(fw(CipherMode.ECB), prev);
        for (int j = 0; j < 8; j++) cfb[i + j] = prev[j] = (byte)(pad[j] ^ Data[i + j]);
      }
      Assert.Equal(cfb, Run(new CfbEncryptTransform(own()), Data));
      Assert.Equal(Data, Run(new CbcDecryptTransform(own()), cbc));
      Assert.Equal(Data, Run(new EcbDecryptTransform(own()), Run(fw(CipherMode.ECB), Data)));
      // the licence code's CBC pair
      var c2 = own(); var enc = new byte[48]; var dec = new byte[48];
      c2.a(Data, 0, 48, enc, 0, (byte[])iv.Clone());
      Assert.Equal(cbc, enc);
      c2.b(enc, 0, 48, dec, 0, (byte[])iv.Clone());
      Assert.Equal(Data, dec);
      // OFB and CTR are XOR streams: running twice gives the input back
      Assert.Equal(Data, Run(new OfbEncryptTransform(own()), Run(new OfbEncryptTransform(own()), Data)));
      Assert.Equal(Data, Run(new CtrEncryptTransform(own()), Run(new CtrEncryptTransform(own()), Data)));
      Assert.Throws<ArgumentException>(() => Run(new EcbEncryptTransform(own()), new byte[5]));
    }

    [Fact]
    public void CounterModeMatchesAesEcbKeyStream()
    {
      byte[] key = Bytes(16, 6), ctr = Bytes(16, 7);
      var aes = new AesManaged { Mode = CipherMode.ECB, Padding = PaddingMode.None };
      byte[] counters = new byte[48];
      for (int i = 0; i < 3; i++) { Buffer.BlockCopy(ctr, 0, counters, 16 * i, 16); counters[16 * i + 15] += (byte)i; }
      byte[] stream = Run(aes.CreateEncryptor(key, null), counters);
      var t = new CounterModeAlgorithm(new AesManaged(), ctr).CreateEncryptor(key, null);
      // uneven pieces keep the key stream position
      var output = new byte[48];
      t.TransformBlock(Data, 0, 5, output, 0);
      t.TransformBlock(Data, 5, 43, output, 5);
      for (int i = 0; i < 48; i++) Assert.Equal((byte)(Data[i] ^ stream[i]), output[i]);
      Assert.Throws<ArgumentException>(() => new CounterModeAlgorithm(new AesManaged(), new byte[8]));
    }

    [Fact]
    public void DigestsAndHmacMatchFramework()
    {
      foreach (int n in new[] { 0, 3, 55, 56, 64, 200 })
      {
        byte[] data = Bytes(n, n);
        byte[] md5 = MD5.Create().ComputeHash(data);
        Assert.Equal(md5, new Md5Hash().ComputeHash(data));
        var d = new Digest(); var h = new byte[16];
        d.Update(data, 0, data.Length); d.CopyHashTo(h, 0);
        Assert.Equal(md5, h);
        byte[] key = Bytes(n % 2 == 0 ? 20 : 100, n);
        Assert.Equal(new HMACSHA1(key).ComputeHash(data), new Hmac(SHA1.Create(), key).ComputeHash(data));
        Assert.Equal(new HMACMD5(key).ComputeHash(data), new Hmac(MD5.Create(), key).ComputeHash(data));
      }
      Assert.Equal(MD5.Create().ComputeHash(Data), HashFactory.CreateHashAlgorithm().ComputeHash(Data));
    }

    [Fact]
    public void Rc4MatchesKnownKeyStream()
    {
      // RFC 6229 key 0x0102030405, first 16 bytes of key stream
      var t = new Rc4Transform(new byte[] { 1, 2, 3, 4, 5 });
      Assert.Equal("b2396305f03dc027ccc3524a0a1118a8", BitConverter.ToString(t.TransformFinalBlock(new byte[16], 0, 16)).Replace("-", "").ToLowerInvariant());
    }
  }
}
