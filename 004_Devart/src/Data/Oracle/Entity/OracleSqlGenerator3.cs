/*
 * Oracle version of the DML SQL generator. It supplies the Oracle literal and identifier
 * formatters and a new OracleParameterMapper, and adjusts some nodes before the base class writes
 * them. Table scans are named through OracleSqlGenerator, a few canonical functions are renamed to
 * Oracle functions, national-character escape types are changed to VarChar, and casts are allowed
 * only to Guid.
 */
using System;
using System.Text;
using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity
{
  internal class OracleSqlGenerator3 : SqlGeneratorBase
  {
    internal OracleSqlGenerator3(StringBuilder builder, ExpressionContext context, bool mapParameters, CommandContext options)
      : base(builder, context, mapParameters, options)
    {
    }

    public override void Visit(ScanExpression scan)
    {
      this.sqlBuilder.Append(OracleSqlGenerator.Instance.GetTableName(scan));
    }

    public override void Visit(ConstantExpression constant)
    {
      base.Visit(constant);
    }

    public override void Visit(ParameterReferenceExpression parameter)
    {
      base.Visit(parameter);
    }

    protected override void WriteEscape(LikeExpression like)
    {
      TypedExpression typedExpression = like.Escape() as TypedExpression;
      if (typedExpression != null)
      {
        OracleEntityDbType databaseSpecificType = (OracleEntityDbType) typedExpression.DatabaseSpecificType;
        // An NVarChar, NChar, NClob or Unknown escape type is changed to VarChar on the expression
        // node itself, so the change remains after this call.
        if (databaseSpecificType == OracleEntityDbType.NVarChar || databaseSpecificType == OracleEntityDbType.NChar || (databaseSpecificType == OracleEntityDbType.NClob || databaseSpecificType == OracleEntityDbType.Unknown))
          typedExpression.DatabaseSpecificType = (int) OracleEntityDbType.VarChar;
      }
      base.WriteEscape(like);
    }

    public override void Visit(FunctionExpression function)
    {
      TypedMemberInfo member = function as TypedMemberInfo;
      // Only functions whose Name2 is "Edm" are renamed, and the rename changes the node in place.
      // For example, ToUpper is written as UPPER, and the three spatial constructors all become
      // SDO_GEOMETRY; other names pass through unchanged.
      if (member != null && member.Name2 == "Edm")
      {
        switch (member.Name)
        {
          case "ToUpper":
            member.SetName("UPPER");
            break;
          case "ToLower":
            member.SetName("LOWER");
            break;
          case "GeometryFromBinary":
          case "GeometryFromText":
          case "SpatialFromExtendedText":
            member.SetName("SDO_GEOMETRY");
            break;
        }
      }
      base.Visit(function);
    }

    public override void Visit(CastExpression2 cast)
    {
      string str;
      // A Guid cast writes CAST(operand AS RAW(16)). Every other target type throws
      // NotSupportedException before any text is appended.
      switch (cast.GetTypeKind())
      {
        case PrimitiveTypeKind.Guid:
          str = " AS RAW(16))";
          break;
        default:
          throw new NotSupportedException(string.Format("Casting to '{0}' is not supported.", cast.GetTypeKind()));
      }
      this.sqlBuilder.Append("CAST(");
      this.Visit(cast.GetOperand());
      this.sqlBuilder.Append(str);
    }

    protected override LiteralFormatter CreateFormatter()
    {
      return OracleLiteralFormatter.Instance;
    }

    protected override ParameterBuilder CreateParameterBuilder()
    {
      // Returns a new mapper on every call. The base class caches it, so each generator keeps its
      // own parameter list.
      return new OracleParameterMapper();
    }

    protected override IdentifierFormatter CreateNameResolver()
    {
      return OracleIdentifierFormatter.Instance;
    }

    internal CommandContext GetOracleOptions()
    {
      // This cast matches the CommandContext that the constructor requires and passes on as the
      // options.
      return (CommandContext) this.GetSqlOptions();
    }
  }
}
