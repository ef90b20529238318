/*
 * Plain access modes, not flags, numbered 0 to 3 in order.
 */
namespace Devart.Data.Oracle.Entity
{
    internal enum OracleAccessMode
    {
        None,
        Read,
        Write,
        ReadWrite
    }
}
