/*
 * Groups an array of bind parameter infos with nullable, read-only and size settings.
 */
namespace Devart.Data.Oracle
{
    internal class ColumnBuffer
    {
        public BindParameterInfo[] Values;
        public bool IsNullable;
        public bool IsReadOnly;
        public int Size;
    }
}
