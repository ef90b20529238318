/*
 * Plain TypedExpression holder that pairs a provider-neutral PrimitiveTypeKind with an int
 * database-specific type code. The constructor sets both values, and both stay writable
 * afterwards.
 */
namespace Devart.Common.Entity
{
  internal class PrimitiveTypeSpec : TypedExpression
  {
    private PrimitiveTypeKind primitiveTypeKind;
    private int databaseSpecificType;

    public PrimitiveTypeSpec(PrimitiveTypeKind typeKind, int databaseType)
    {
      this.PrimitiveTypeKind = typeKind;
      this.DatabaseSpecificType = databaseType;
    }

    public PrimitiveTypeKind PrimitiveTypeKind
    {
      get 
      {
        return primitiveTypeKind; 
      }
      set
      {
        primitiveTypeKind = value;
      }
    }

    public int DatabaseSpecificType
    {
      get 
      {
        return databaseSpecificType; 
      }
      
      set
      {
        databaseSpecificType = value;
      }
    }
  }
}
