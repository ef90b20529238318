/*
 * Computes a 32-bit FNV-1a hash over a string's UTF-16 code units; null hashes to 0, an empty
 * string to the offset basis.
 */
namespace Devart.Data.Oracle
{
internal sealed class NameHasher
{
    internal static uint ComputeFnvHash(string name)
    {
        uint hash = 0;
        if (name != null)
        {
            hash = 2166136261U;
            for (int k = 0; k < name.Length; k++)
            {
                hash = ((uint) name[k] ^ hash) * 16777619U;
            }
        }
        return hash;
    }
}
}
