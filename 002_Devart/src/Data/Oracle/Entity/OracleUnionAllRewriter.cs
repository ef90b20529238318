/*
 * A single shared instance whose CreateVisitor gives each Rewrite call a fresh
 * SupportedTypeProvider.
 */
namespace Devart.Data.Oracle.Entity
{
  using System;
  using Devart.Common.Entity;

  /// <summary>
  /// Copies the database-specific type between UNION ALL columns of string type only.
  /// </summary>
  internal class OracleUnionAllRewriter : UnionAllRewriter
  {
    public static OracleUnionAllRewriter Instance = new OracleUnionAllRewriter();

    private OracleUnionAllRewriter()
    {
    }

    protected override UnionAllVisitor CreateVisitor()
    {
      return new SupportedTypeProvider();
    }

    protected class SupportedTypeProvider : UnionAllVisitor
    {
      /// <summary>
      /// Only String passes IsSupported, so columns of any other primitive kind keep their own
      /// database-specific type.
      /// </summary>
      private readonly PrimitiveKind[] VariableProtectedPrimitiveTypeKinds = new PrimitiveKind[]
      {
        PrimitiveKind.String
      };

      protected override PrimitiveKind[] GetSupportedPrimitiveTypes()
      {
        return this.VariableProtectedPrimitiveTypeKinds;
      }
    }
  }
}
