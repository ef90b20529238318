/*
 * An exception type that carries only a message.
 */
using System;

namespace Devart.Cryptography.PKI
{
  internal class PkiException : Exception
  {
    public PkiException(string message) : base(message) {
    }
  }
}
