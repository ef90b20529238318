using System;

namespace Devart.Data.Oracle
{
	internal class ColumnInfo3 : MarshalByRefObject
	{
		internal string name;
		internal int position;
		internal int size;
		internal int precision;
		internal int scale;
		internal int flags;
		internal OracleDbType dbType;
		internal ObjectTypeInfo nestedSchema;
		internal OracleValueConverter typeHandler;
		internal short direction;
		internal short rank;
		internal short order;
		internal bool isNullable;
		internal ColumnInfo3() {}

		#region Properties

		public string GetName()
		{
			return this.name;
		}

		public OracleDbType GetDbType()
		{
			return this.dbType;
		}

		public int GetPrecision()
		{
			return this.precision;
		}

		public int GetScale()
		{
			return this.scale;
		}

		public ObjectTypeInfo GetNestedSchema()
		{
			return this.nestedSchema;
		}

		public string GetTypeName()
		{
			if (this.nestedSchema == null)
				return NameUtil.a(this.dbType);
			return this.nestedSchema.d();
		}

		#endregion
	}
}
