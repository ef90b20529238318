namespace Devart.Common.Entity
{
    internal abstract class IMetadataContext : ResultExpressionVisitor<ISqlNode>
    {
        protected IMetadataContext(ProviderVersionBase serverVersion)
        {
        }
    }
}
