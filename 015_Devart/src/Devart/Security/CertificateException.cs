using System;

namespace Devart.Security
{
  /// <summary>
  /// The CertificateException class is thrown when cryptographic operation fails.
  /// </summary>
  internal class CertificateException: Exception
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="CertificateException"/> class.
    /// </summary>
    public CertificateException() :
      base()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="CertificateException"/> class with a specified error message.
    /// </summary>
    /// <param name="msg">The message that describes the error.</param>
    public CertificateException(string msg) :
      base(msg)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="CertificateException"/> class with a specified error message and a reference to the inner exception that is the cause of this exception.
    /// </summary>
    /// <param name="message">The message that describes the error.</param>
    /// <param name="inner">The exception that is the cause of the current exception. If the innerException parameter is not a null reference, the current exception is raised in a catch block that handles the inner exception.</param>
    public CertificateException(string message, Exception inner) :
      base(message, inner)
    {
    }
  }
}
