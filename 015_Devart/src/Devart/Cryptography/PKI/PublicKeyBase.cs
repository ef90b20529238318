/*
 * Abstract base through which each key type reports its algorithm and its public parameters; only
 * subclasses can construct it.
 */
namespace Devart.Cryptography.PKI
{
  internal abstract class PublicKeyBase
  {
    #region Accessors

    public abstract PublicKeyAlgorithm Algorithm {
      get;
    }

    public abstract PublicKeyFormat Parameters {
      get;
    }

    #endregion

    protected PublicKeyBase() {
    }
  }
}
