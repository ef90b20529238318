namespace Devart.Common
{
  // These declarations stand also in Devart.Common.cs, which is out of the build (its monitor
  // and item delegates name event-args types that stand nowhere); when that file joins, these go.
  internal delegate void IndexChangedHandler(object sender, int index);

  internal enum StatementKind
  {
    Kind0 = 0,
    Kind1 = 1,
    Kind2 = 2,
    Kind3 = 3,
    Kind4 = 4,
    Kind5 = 5,
    Kind6 = 6,
    Kind7 = 7,
    Kind8 = 8,
    Kind9 = 9,
    Kind10 = 10,
    Kind11 = 11,
    Kind12 = 12,
    Kind13 = 13,
    Kind14 = 14,
  }
}
