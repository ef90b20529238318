namespace Devart.Data.Oracle
{
  internal partial class ObjectTypeInfo
  {
    /// <summary>The type of this name as the session describes it (described once per session).</summary>
    internal static ObjectTypeInfo a(string owner, string name, IConnectionInfo connection)
    {
      return ((ObjectTypeInfo2)connection.GetOrCreateObject(Create(owner, name, connection))).Descriptor();
    }
  }
}
