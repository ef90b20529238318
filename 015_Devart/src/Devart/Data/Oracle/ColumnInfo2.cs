/*
 * Data record that DescribeRequest fills while parsing a describe reply. Each layout reader sets
 * only the fields its object type carries and leaves the rest at their defaults.
 */
using System;

namespace Devart.Data.Oracle
{
	internal class ColumnInfo2
	{
		public byte DataType;
		public ushort Depth;
		public ColumnGroup Group;
		public string Name;
		public string SchemaName;
		public string TableName;
		public string ColumnName;
		public string TypeOwner;
		public byte Precision;
		public byte[] DefaultValue;
		public ushort MaxSize;
		public ushort Length;
		public short Scale;
		public ushort CharsetId;
		public byte CharsetForm;
		public byte IsNullable;
		public byte Flags;

		public ColumnInfo2()
		{
		}
	}
}
