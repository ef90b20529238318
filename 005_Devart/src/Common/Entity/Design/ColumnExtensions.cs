/*
 * Thin extension methods that read and write ColumnModel properties. The getters for the nullable
 * integer properties return 0 when a value was never set. ClearMaxLength is the only way here to
 * put MaxLength back to unset.
 */
using Microsoft.EntityFrameworkCore.Scaffolding;
using Microsoft.EntityFrameworkCore.Scaffolding.Metadata;

namespace Devart.Common.Entity.Design
{
    internal static class ColumnExtensions
    {
        private const string MaxLength = "MaxLength";
        private const string Precision = "Precision";
        private const string Scale = "Scale";

        public static void SetDataType(this ColumnModel columnModel, string value)
        {
            columnModel.DataType = value;
        }

        public static string GetDataType(this ColumnModel column)
        {
            return column.DataType;
        }

        public static void SetDefaultValue(this ColumnModel columnModel, string value)
        {
            columnModel.DefaultValue = value;
        }

        public static string GetDefaultValue(this ColumnModel column)
        {
            return column.DefaultValue;
        }

        public static void SetMaxLength(this ColumnModel column, int value)
        {
            column.MaxLength = value;
        }

        /// <summary>
        /// An unset MaxLength reads as 0, the same as an explicit zero. Callers that need to tell
        /// the two apart must read column.MaxLength directly.
        /// </summary>
        public static int GetMaxLength(this ColumnModel column)
        {
            return column.MaxLength.GetValueOrDefault();
        }

        public static void ClearMaxLength(this ColumnModel column)
        {
            column.MaxLength = null;
        }

        public static void SetPrecision(this ColumnModel column, int value)
        {
            column.Precision = value;
        }

        public static void SetScale(this ColumnModel column, int value)
        {
            column.Scale = value;
        }

        public static void SetOrdinal(this ColumnModel column, int value)
        {
            column.Ordinal = value;
        }

        public static void SetPrimaryKeyOrdinal(this ColumnModel column, int value)
        {
            column.PrimaryKeyOrdinal = value;
        }

        /// <summary>
        /// Returns 0 both when PrimaryKeyOrdinal is unset and when it is really 0. For example, the
        /// first key column and a non-key column both read as 0 here.
        /// </summary>
        public static int GetPrimaryKeyOrdinal(this ColumnModel column)
        {
            return column.PrimaryKeyOrdinal.GetValueOrDefault();
        }
    }
}
