using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Devart.Cryptography;
using Devart.Cryptography.Ed;
using Devart.Cryptography.PKI;
using Devart.Security;
using Xunit;

namespace Security.Tests.P015Security
{
  // Keys: PEM files as openssl writes them, and signatures as SSH makes and checks them.
  public class KeyTests
  {
    static readonly byte[] Message = Encoding.ASCII.GetBytes("session id and userauth request");
    static byte[] Hex(string s) { return EdByteUtils.FromHex(s); }
    static BigNumber N(byte[] b) { return new BigNumber(b); }

    static string Openssl(string dir, string args)
    {
      var p = Process.Start(new ProcessStartInfo("openssl", args) { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardError = true });
      string err = p.StandardError.ReadToEnd();
      p.WaitForExit();
      Assert.True(p.ExitCode == 0, err);
      return dir;
    }

    [Fact]
    public void RsaPemKeysSignAndVerifyLikeTheFramework()
    {
      string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "p015keys" + Guid.NewGuid().ToString("N"))).FullName;
      try
      {
        Openssl(dir, "genpkey -algorithm RSA -pkeyopt rsa_keygen_bits:1024 -out k8.pem");
        Openssl(dir, "rsa -in k8.pem -traditional -out k1.pem");
        Openssl(dir, "rsa -in k8.pem -pubout -out pub.pem");
        RSAParameters pkcs8 = PemKeyParser.ReadPrivateKeyFile(Path.Combine(dir, "k8.pem"));
        RSAParameters pkcs1 = PemKeyParser.ReadPrivateKeyFile(Path.Combine(dir, "k1.pem"));
        RSAParameters pub = PemKeyParser.ParsePublicKey(File.ReadAllText(Path.Combine(dir, "pub.pem")));
        Assert.Equal(pkcs8.D, pkcs1.D);
        Assert.Equal(pkcs8.Modulus, pub.Modulus);
        var fw = new RSACryptoServiceProvider();
        fw.ImportParameters(pkcs1);
        byte[] expected = fw.SignData(Message, new SHA1CryptoServiceProvider());

        // the key's CRT coefficient is primeP^-1 mod primeQ, the framework's is Q^-1 mod P
        var own = new RsaPrivateKey(N(pkcs1.Exponent), N(pkcs1.D), N(pkcs1.Modulus), N(pkcs1.InverseQ), N(pkcs1.Q), N(pkcs1.P));
        Assert.Equal(expected, own.Sign(Message));
        // a signature whose value has a leading zero byte keeps it
        byte[] other = Message;
        for (int i = 0; fw.SignData(other, new SHA1CryptoServiceProvider())[0] != 0; i++)
          other = Encoding.ASCII.GetBytes("message " + i);
        Assert.Equal(fw.SignData(other, new SHA1CryptoServiceProvider()), own.Sign(other));
        own.Verify(expected, Message);
        var pubKey = new RsaPublicKey(N(pub.Exponent), N(pub.Modulus));
        pubKey.VerifyPadded(expected, new SHA1CryptoServiceProvider().ComputeHash(Message));
        Assert.Throws<PkiException>(() => pubKey.VerifyPadded(expected, new SHA1CryptoServiceProvider().ComputeHash(Encoding.ASCII.GetBytes("other"))));
        Assert.ThrowsAny<Exception>(() => PemKeyParser.ParsePrivateKey(Encoding.ASCII.GetBytes("-----BEGIN CERTIFICATE-----\nAAAA\n-----END CERTIFICATE-----")));
        // the private key blob's size: the framework's blob of this key is as long
        Assert.Equal((uint)fw.ExportCspBlob(true).Length, PemKeyParser.BuildBlockA(1024).Word16Value);
      }
      finally { Directory.Delete(dir, true); }
    }

    // Passphrase-protected keys as openssl writes them: PKCS#8 with PBES2 (PBKDF2-HMAC-SHA256 or
    // -SHA1) and the traditional form under a DEK-Info header (AES-CBC, DES-EDE3-CBC).
    [Fact]
    public void EncryptedPemKeysOpenWithTheirPassphrase()
    {
      string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "p015keys" + Guid.NewGuid().ToString("N"))).FullName;
      try
      {
        Openssl(dir, "genpkey -algorithm RSA -pkeyopt rsa_keygen_bits:1024 -out plain.pem");
        Openssl(dir, "pkcs8 -topk8 -in plain.pem -v2 aes256 -passout pass:phrase -out p8.pem");
        Openssl(dir, "pkcs8 -topk8 -in plain.pem -v2 des3 -v2prf hmacWithSHA1 -passout pass:phrase -out p8des.pem");
        Openssl(dir, "rsa -in plain.pem -traditional -aes128 -passout pass:phrase -out aes.pem");
        Openssl(dir, "rsa -in plain.pem -traditional -des3 -passout pass:phrase -out des.pem");
        byte[] d = PemKeyParser.ReadPrivateKeyFile(Path.Combine(dir, "plain.pem")).D;
        foreach (string file in new[] { "p8.pem", "p8des.pem", "aes.pem", "des.pem" })
        {
          byte[] pem = File.ReadAllBytes(Path.Combine(dir, file));
          Assert.Equal(d, PemKeyParser.ParsePrivateKey(pem, "phrase").D);
          Assert.ThrowsAny<Exception>(() => PemKeyParser.ParsePrivateKey(pem, "wrong"));
        }
      }
      finally { Directory.Delete(dir, true); }
    }

    [Fact]
    public void DsaSignaturesAgreeWithTheFramework()
    {
      var fw = new DSACryptoServiceProvider(1024);
      DSAParameters d = fw.ExportParameters(true);
      byte[] hash = new SHA1CryptoServiceProvider().ComputeHash(Message);
      var own = new DsaPrivateKey(N(d.P), N(d.G), N(d.Q), N(d.Y), N(d.X));
      byte[] sig = own.Sign(hash);
      Assert.True(fw.VerifySignature(hash, sig));
      Assert.NotEqual(sig, own.Sign(hash));  // a fresh nonce each time
      // the wire order is p, q, g, y; the constructor takes p, g, q, y
      var pub = new DsaPublicKey(N(d.P), N(d.G), N(d.Q), N(d.Y));
      pub.Verify(fw.CreateSignature(hash), hash);
      sig[5] ^= 1;
      Assert.Throws<PkiException>(() => pub.Verify(sig, hash));
      // the DSA key blob's sizes, private and public
      Assert.Equal((uint)fw.ExportCspBlob(true).Length, PemKeyParser.BuildBlockB(1024).Field15Value);
      Assert.Equal((uint)fw.ExportCspBlob(false).Length, PemKeyParser.BuildBlockB(1024).Field16Value);
      // a new key takes its primes and x from a cryptographic source
      using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
      {
        DsaPrivateKey made = DsaPrivateKey.Generate(1024, rng);
        made.Verify(made.Sign(hash), hash);
      }
    }

    [Fact]
    public void Ed25519MatchesRfc8032AndX25519MatchesRfc7748()
    {
      byte[] secret = Hex("9d61b19deffd5a60ba844af492ec2cc44449c5697b326919703bac031cae7f60");
      byte[] publicKey = Hex("d75a980182b10ab7d54bfed3c964073a0ee172f3daa62325af021a68f707511a");
      byte[] signature = Hex("e5564300c360ac729086e2cc806e828a84877f1eb8e5d974d873e065224901555fb8821590a33bacc61e39701cf9b46bd25bf5f0595bbe24655141438e7a100b");
      var key = new Ed25519PrivateKey(secret);
      Assert.Equal(publicKey, ((Ed25519PublicKey)key.Parameters).KeyBytes);
      Assert.Equal(signature, key.Sign(new byte[0]));
      var pub = new Ed25519PublicKey(publicKey);
      pub.Verify(signature, new byte[0]);
      byte[] sig2 = key.Sign(Message);
      pub.Verify(sig2, Message);
      Assert.Throws<PkiException>(() => pub.Verify(sig2, new byte[0]));
      Assert.ThrowsAny<Exception>(() => new Ed25519PrivateKey(secret, Hex("d75a980182b10ab7d54bfed3c964073a0ee172f3daa62325af021a68f707511b")));

      // curve25519-sha256 key agreement: Alice's and Bob's keys from RFC 7748, 6.1
      var alice = new Ed25519PrivateKey(Hex("77076d0a7318a57d3c16c17251b26645df4c2f87ebc0992ab177fba51db92c2a"), false);
      var bob = new Ed25519PrivateKey(Hex("5dab087e624a8a4b79e17f8b83800ee66f3bb1292618b6fd1c2f8b27ff88e0eb"), false);
      Assert.Equal(Hex("8520f0098930a754748b7ddcb43ef75a0dbf3a0d26381af4eba4a98eaa9b4e6a"), ((Ed25519PublicKey)alice.Parameters).KeyBytes);
      byte[] shared = Hex("4a5d9d5ba4ce2de1728e3bf480350f25e07e21c947d19e3376f09b3c1e161742");
      Assert.Equal(shared, ((Ed25519PublicKey)bob.Parameters).Encode(alice.PrivateKey));
      Assert.Equal(shared, ((Ed25519PublicKey)alice.Parameters).Encode(bob.PrivateKey));
    }
  }
}
