namespace Devart.Security
{
  /// <summary>
  /// Represents a certificate extension.
  /// </summary>
  internal class CertificateExtension
  {
    /// <summary>
    /// Gets or sets the name (object identifier) of the extension.
    /// </summary>
    public string Name;

    /// <summary>
    /// Gets or sets a boolean value indicating whether the extension is critical.
    /// </summary>
    public bool IsCritical;

    /// <summary>
    /// Gets or sets the value of the extension.
    /// </summary>
    public byte[] Value;

    /// <summary>
    /// Initializes a new instance of the <see cref="CertificateExtension"/> class
    /// using the specified name, flag and value.
    /// </summary>
    /// <param name="name">Extension name.</param>
    /// <param name="isCritical">A flag indicating whether the extension is critical.</param>
    /// <param name="value">Extension value.</param>
    public CertificateExtension(string name, bool isCritical, byte[] value)
    {
      // Fields are public and mutable, and neither name nor value is checked.
      this.Name = name;
      this.IsCritical = isCritical;
      // The array is stored as passed, not copied, so later changes by the caller show through
      // Value.
      this.Value = value;
    }
  }
}
