namespace Devart.Common.Entity
{
#if !ONLY_MICROSOFT
  internal class FunctionCommandTree : CommandTreeBase
  {
    private DbFunctionExpression definition;
    private ExpressionNode binding;

    internal FunctionCommandTree(DbFunctionExpression definition, ExpressionNode binding)
    {
      Definition = definition;
      Binding = binding;
    }

    public DbFunctionExpression Definition
    {
      get { return definition; }
      set { definition = value; }
    }

    public ExpressionNode Binding
    {
      get { return binding; }
      set { binding = value; }
    }

    public override DbCommandTreeKind Kind
    {
      get
      {
        return DbCommandTreeKind.Function;
      }
    }

    public override bool HasBinding
    {
      get
      {
        return Binding != null;
      }
    }
  }
#endif
}
