/*
 * Base for public-key formats: each reports its algorithm and serializes itself through a
 * KeyWriter.
 */
namespace Devart.Cryptography.PKI
{
    internal abstract class PublicKeyFormat
    {
        public abstract PublicKeyAlgorithm Algorithm { get; }

        public abstract void WriteTo(KeyWriter writer);
    }
}
