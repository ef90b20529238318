namespace Devart.Common.Entity
{
    /// <summary>
    /// What a value carries about its type: the primitive kind and the provider's own store type
    /// code (for Oracle an OracleStoreType value; for expression nodes their flags).
    /// </summary>
    internal interface ColumnMapping
    {
        PrimitiveKind PrimitiveTypeKind { get; }

        int DatabaseSpecificType { get; set; }
    }
}
