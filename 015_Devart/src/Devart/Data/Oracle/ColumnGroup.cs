/*
 * Holds the objects listed in one nested describe group, together with the group's kind byte.
 */
namespace Devart.Data.Oracle
{
	internal class ColumnGroup
	{
		public byte Kind;

		public System.Collections.Generic.List<ColumnInfo2> Columns;

		public ColumnGroup()
		{
			this.Columns = new System.Collections.Generic.List<ColumnInfo2>();
		}
	}
}
