/*
 * Abstract base for function-call nodes of kind Function. It stores a name, an argument list and a
 * result type. The name is also exposed through INamed, and both INamed members forward to the
 * public Name and SetName, so either path reads and writes the same field. The void and generic
 * Accept methods dispatch to Visit(FunctionExpression), so every subclass shares that single
 * visitor overload.
 */
using System.Collections.Generic;

namespace Devart.Common.Entity
{
  internal abstract class FunctionExpression : TypedValueExpression, INamed, TypedExpression
  {
    private string name;
    private List<ExpressionNode> arguments;
    /// <summary>
    /// Stays null until SetResultType is called, because no constructor assigns it.
    /// </summary>
    private NewInstanceExpression resultType;

    /// <summary>
    /// Defaults to an empty name, a new empty argument list, PrimitiveTypeKind.Default and the base
    /// DefaultSize.
    /// </summary>
    protected FunctionExpression()
      : this("", new List<ExpressionNode>(), PrimitiveTypeKind.Default, TypedValueExpression.DefaultSize)
    {
    }

    protected FunctionExpression(string name, List<ExpressionNode> arguments)
      : this(name, arguments, PrimitiveTypeKind.Default, TypedValueExpression.DefaultSize)
    {
    }

    protected FunctionExpression(string name, List<ExpressionNode> arguments, PrimitiveTypeKind typeKind, int size)
      : base(DbExpressionKind.Function, typeKind, size)
    {
      this.SetName(name);
      this.SetArguments(arguments);
    }

    public string Name
    {
      get { return name; }
    }

    public void SetName(string value)
    {
      name = value;
    }

    string INamed.Name
    {
      get { return this.Name; }
    }

    void INamed.SetName(string value)
    {
      this.SetName(value);
    }

    public List<ExpressionNode> Arguments
    {
      get { return arguments; }
    }

    private void SetArguments(List<ExpressionNode> value)
    {
      arguments = value;
    }

    public NewInstanceExpression ResultType
    {
      get { return this.resultType; }
    }

    public void SetResultType(NewInstanceExpression value)
    {
      this.resultType = value;
    }

    private INamed AsNamed()
    {
      return this;
    }

    public override void Accept(VoidExpressionVisitor visitor)
    {
      visitor.Visit(this);
    }

    public override T Accept<T>(ExpressionVisitor<T> visitor)
    {
      return visitor.Visit(this);
    }
  }
}
