/*
 * Access rights as distinct bits, combinable; for example, Read | Write equals 3.
 */
namespace Devart.Data.Oracle.Entity
{
    [System.Flags]
    internal enum OracleAccessFlags
    {
        None = 0,
        Read = 1 << 0,
        Write = 1 << 1,
        Append = 1 << 2,
        Delete = 1 << 3,
        Execute = 1 << 4
    }
}
