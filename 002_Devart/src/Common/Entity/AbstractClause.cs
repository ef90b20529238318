/*
 * Empty abstract base for clause lists; the statement constructors cast each entry to SetClause2.
 */
namespace Devart.Common.Entity
{
    internal abstract class AbstractClause
    {
        protected AbstractClause()
        {
        }
    }
}
