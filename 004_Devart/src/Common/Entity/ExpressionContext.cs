/*
 * Holds the variable reference a command tree is built over. The constructor sets it and SetSource
 * can replace it later.
 */
namespace Devart.Common.Entity
{
  internal abstract class ExpressionContext : CommandTreeBase
  {
    private VariableReference source;

    public ExpressionContext(VariableReference source)
    {
      this.SetSource(source);
    }

    public VariableReference GetSource()
    {
      return this.source;
    }

    public void SetSource(VariableReference value)
    {
      this.source = value;
    }
  }
}
