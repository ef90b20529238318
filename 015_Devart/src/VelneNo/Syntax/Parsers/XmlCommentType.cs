/*
 * Numbers documentation-comment tag kinds from 0 to 15. The explicit values keep each number
 * stable if members are reordered.
 */
namespace VelneNo.Syntax.Parsers
{
  internal enum XmlCommentType
  {
    C = 0,
    Para = 1,
    See = 2,
    Code = 3,
    Param = 4,
    Seealso = 5,
    Example = 6,
    Paramref = 7,
    Summary = 8,
    Exception = 9,
    Permission = 10,
    Value = 11,
    Include = 12,
    Remarks = 13,
    List = 14,
    Returns = 15,
  }
}
