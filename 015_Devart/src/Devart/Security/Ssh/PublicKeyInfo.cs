/*
 * Describes a public key and renders it as text. Describe returns ToFormattedString(true). That
 * output is the algorithm's SSH name, a space, and the Base64 of a blob that MpintWriter builds
 * from the same name followed by the inherited keyFormat's own data.
 */
using Devart.Common;
using Devart.Cryptography.PKI;
using System.Text;

namespace Devart.Security.Ssh
{
  internal class PublicKeyInfo : SshKeyDescriptor
  {
    /// <summary>
    /// The Raw fields are read back by the getters below but take no part in the text output, which
    /// comes only from keyFormat.
    /// </summary>
    internal string RawName;
    internal PublicKeyAlgorithm RawAlgorithm;
    internal string RawComment;
    internal KeyExchangeAlgorithm RawCurve;
    internal string RawOwner;
    internal MacAlgorithm RawPrimary;
    internal MacAlgorithm RawSecondary;

    public string Name2()
    {
      return this.RawName;
    }

    public PublicKeyAlgorithm Algorithm()
    {
      return this.RawAlgorithm;
    }

    public string Comment()
    {
      return this.RawComment;
    }

    public KeyExchangeAlgorithm Curve()
    {
      return this.RawCurve;
    }

    public string Owner()
    {
      return this.RawOwner;
    }

    public MacAlgorithm Primary()
    {
      return this.RawPrimary;
    }

    public MacAlgorithm Secondary()
    {
      return this.RawSecondary;
    }

    public override string Describe()
    {
      return this.ToFormattedString(true);
    }

    public string ToFormattedString(bool includeAlgorithm)
    {
      StringBuilder builder = new StringBuilder();
      // With includeAlgorithm false, only the Base64 blob is returned; the algorithm name is still
      // inside the blob either way.
      if (includeAlgorithm)
      {
        builder.Append(SshAlgorithmNames.ToSshName(this.keyFormat.Algorithm));
        builder.Append(' ');
      }
      MpintWriter writer = new MpintWriter();
      writer.Put(SshAlgorithmNames.ToSshName(this.keyFormat.Algorithm));
      this.keyFormat.WriteTo(writer);
      builder.Append(System.Convert.ToBase64String(writer.ToArray()));
      return builder.ToString();
    }
  }
}
