namespace Devart.Common.Entity
{
    /// <summary>
    /// Value type of an expression. From Binary to Geography the values are
    /// System.Data.Metadata.Edm.PrimitiveTypeKind plus one (CommandTreeTranslator converts so), None
    /// being "not set"; the last ones are the provider's own.
    /// </summary>
    internal enum PrimitiveKind
    {
        None,
        Binary, Boolean, Byte, DateTime, Decimal, Double, Guid, Single, SByte, Int16, Int32, Int64,
        String, Time, DateTimeOffset, Geometry, Geography,
        Unknown = 100, Collection, LongText, LongBinary
    }
}
