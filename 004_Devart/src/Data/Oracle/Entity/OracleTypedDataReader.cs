/*
 * Converts values from an Oracle data reader into the CLR types that the result columns'
 * PrimitiveTypeKind asks for. When column metadata is present, ReadValue, GetString and GetBoolean
 * all route through ReadString and ReadBoolean, so the provider-specific types RawGuidAsString and
 * YesNoCharAsBoolean are honoured whichever accessor is called. Without that metadata it falls
 * back to the inner reader's own getters. Date-time offsets are built from OracleTimeStamp. Data
 * tables are created as OracleDataTable.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity
{
	internal class OracleTypedDataReader : CommandReader
	{
		/// <summary>
		/// The cast requires the inner reader to be an OracleDataReader; ReadDateTimeOffset depends
		/// on this.
		/// </summary>
		private OracleDataReader GetOracleReader()
		{
			return (OracleDataReader)this.innerReader;
		}

		/// <summary>
		/// CreateDataTable below produces an OracleDataTable, which is the type this cast expects.
		/// </summary>
		public OracleDataTable GetOracleTable()
		{
			return (OracleDataTable)this.ToDataTable();
		}

		public OracleTypedDataReader(DbDataReader reader, List<TypedExpression> columns) : base(reader, columns)
		{
		}

		public override int GetValues(object[] values)
		{
			return base.GetValues(values);
		}

		/// <summary>
		/// DBNull is checked before any typed getter is called, so null database values never reach
		/// the conversions below. Either missing resultColumns or a null entry for this ordinal
		/// returns the untyped GetValue result.
		/// </summary>
		protected override object ReadValue(int ordinal)
		{
			if (this.innerReader.IsDBNull(ordinal))
			{
				return DBNull.Value;
			}
			if (this.resultColumns != null)
			{
				TypedExpression column = this.resultColumns[ordinal];
				if (column != null)
				{
					switch (column.PrimitiveTypeKind)
					{
					case PrimitiveTypeKind.String:
						return this.ReadString(ordinal, column);
					case PrimitiveTypeKind.Int32:
						return this.innerReader.GetInt32(ordinal);
					case PrimitiveTypeKind.Int64:
						return this.innerReader.GetInt64(ordinal);
					case PrimitiveTypeKind.Double:
						return this.innerReader.GetDouble(ordinal);
					case PrimitiveTypeKind.Decimal:
						return this.innerReader.GetDecimal(ordinal);
					case PrimitiveTypeKind.DateTime:
						return this.innerReader.GetDateTime(ordinal);
					case PrimitiveTypeKind.Int16:
						return this.innerReader.GetInt16(ordinal);
					case PrimitiveTypeKind.SByte:
						// No signed-byte getter is used. The value is read as a 16-bit integer and
						// then narrowed to sbyte.
						return (sbyte)this.innerReader.GetInt16(ordinal);
					case PrimitiveTypeKind.Byte:
						return this.innerReader.GetByte(ordinal);
					case PrimitiveTypeKind.Single:
						return this.innerReader.GetFloat(ordinal);
					case PrimitiveTypeKind.DateTimeOffset:
						return this.ReadDateTimeOffset(ordinal);
					case PrimitiveTypeKind.Time:
						return this.ReadTimeSpan(ordinal);
					case PrimitiveTypeKind.Binary:
						return this.innerReader.GetValue(ordinal);
					case PrimitiveTypeKind.Boolean:
						return this.ReadBoolean(ordinal, column);
					case PrimitiveTypeKind.Guid:
						return this.innerReader.GetGuid(ordinal);
					}
					// A PrimitiveTypeKind that the switch does not handle is reported as
					// unexpected rather than read untyped.
					throw ErrorFactory.Unexpected(column.PrimitiveTypeKind);
				}
			}
			return this.innerReader.GetValue(ordinal);
		}

		/// <summary>
		/// Looks up column metadata the same way ReadValue does, so a RawGuidAsString column gives
		/// the same text here as through GetValue.
		/// </summary>
		public override string GetString(int ordinal)
		{
			TypedExpression column = null;
			if (this.resultColumns != null)
			{
				column = this.resultColumns[ordinal];
			}
			return this.ReadString(ordinal, column);
		}

		private string ReadString(int ordinal, TypedExpression column)
		{
			// A column of database-specific type RawGuidAsString is read as a GUID and returned as
			// 32 hex digits without hyphens.
			if (column != null && column.DatabaseSpecificType == (int)OracleEntityDbType.RawGuidAsString)
			{
				return this.innerReader.GetGuid(ordinal).ToString("N");
			}
			return base.GetString(ordinal);
		}

		public override bool GetBoolean(int ordinal)
		{
			TypedExpression column = null;
			if (this.resultColumns != null)
			{
				column = this.resultColumns[ordinal];
			}
			return this.ReadBoolean(ordinal, column);
		}

		private bool ReadBoolean(int ordinal, TypedExpression column)
		{
			// Type YesNoCharAsBoolean accepts only "Y" or "N"; any other text, including lowercase,
			// throws.
			if (column != null && column.DatabaseSpecificType == (int)OracleEntityDbType.YesNoCharAsBoolean)
			{
				string value = this.innerReader.GetString(ordinal);
				if (value == "Y")
				{
					return true;
				}
				if (!(value == "N"))
				{
					throw new InvalidOperationException(string.Format("Value '{0}' is not compatible with the type '{1}'.", value, "yes no char as boolean"));
				}
				return false;
			}
			else
			{
				// When the column is not YesNoCharAsBoolean, the field's CLR type picks the rule.
				// A bool field is read directly. A string field accepts "Y" or "1" as true and "N"
				// or "0" as false, and throws for anything else. Any other field is read as a
				// decimal, where any non-zero value, such as 2, is true.
				Type fieldType = this.innerReader.GetFieldType(ordinal);
				if (fieldType == typeof(bool))
				{
					return this.innerReader.GetBoolean(ordinal);
				}
				if (fieldType == typeof(string))
				{
					string text = this.innerReader.GetString(ordinal);
					if (!(text == "Y") && !(text == "1"))
					{
						if (!(text == "N") && !(text == "0"))
						{
							throw new InvalidOperationException(string.Format("Value '{0}' is not recognized as a valid Boolean.", text));
						}
						return false;
					}
					else
					{
						return true;
					}
				}
				else
				{
					try
					{
						return this.innerReader.GetDecimal(ordinal) != decimal.Zero;
					}
					catch (FormatException)
					{
					}
					return false;
				}
			}
		}

		protected override TimeSpan ReadTimeSpan(int ordinal)
		{
			// Casts the raw value, so the inner reader must return a TimeSpan for this column.
			return (TimeSpan)this.innerReader.GetValue(ordinal);
		}

		protected override DateTimeOffset ReadDateTimeOffset(int ordinal)
		{
			// Keeps the timestamp's own time zone offset instead of converting to local or UTC
			// time.
			OracleTimeStamp oracleTimeStamp = this.GetOracleReader().GetOracleTimeStamp(ordinal);
			return new DateTimeOffset(oracleTimeStamp.Value, oracleTimeStamp.TimeZoneOffset);
		}

		protected override Devart.Common.DbDataTable CreateDataTable()
		{
			return new OracleDataTable();
		}
	}
}
