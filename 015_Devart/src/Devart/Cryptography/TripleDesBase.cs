/*
 * Abstract SymmetricAlgorithm base whose CreateInstance factory returns a new TripleDes.
 */
using System.Security.Cryptography;

namespace Devart.Cryptography
{
  internal abstract class TripleDesBase : SymmetricAlgorithm
  {
    public static TripleDesBase CreateInstance()
    {
      return new TripleDes();
    }

    protected TripleDesBase()
    {
    }
  }
}
