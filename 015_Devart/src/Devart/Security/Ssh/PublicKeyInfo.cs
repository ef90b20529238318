using Devart.Common;
using Devart.Cryptography.PKI;
using System.Text;

namespace Devart.Security.Ssh
{
  internal class PublicKeyInfo : SshKeyDescriptor
  {
    internal string RawName;
    internal PublicKeyAlgorithm RawAlgorithm;
    internal string RawComment;
    internal ak RawCurve;
    internal string RawOwner;
    internal av RawPrimary;
    internal av RawSecondary;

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

    public ak Curve()
    {
      return this.RawCurve;
    }

    public string Owner()
    {
      return this.RawOwner;
    }

    public av Primary()
    {
      return this.RawPrimary;
    }

    public av Secondary()
    {
      return this.RawSecondary;
    }

    public override string Describe()
    {
      return this.ToFormattedString(true);
    }

    /// <summary>
    /// With includeAlgorithm true, the result is the SSH name, a space, then the encoded blob. With
    /// false, it is only the blob.
    /// </summary>
    public string ToFormattedString(bool includeAlgorithm)
    {
      StringBuilder builder = new StringBuilder();
      if (includeAlgorithm)
      {
        builder.Append(SshAlgorithmNames.ToSshName(this.keyFormat.f()));
        builder.Append(' ');
      }
      MpintWriter writer = new MpintWriter();
      // The blob starts with the algorithm name again, ahead of the key's own fields. The full
      // form therefore holds the name twice.
      writer.a(SshAlgorithmNames.ToSshName(this.keyFormat.f()));
      this.keyFormat.b(writer);
      builder.Append(ByteUtils.BytesToAsciiString(BufferEncoder.b(writer.b())));
      return builder.ToString();
    }
  }
}
