using System;

namespace Devart.Common
{
	/// <summary>Small helpers the design-time classes share.</summary>
	public static class Utils
	{
		/// <summary>Set by the component designers when they initialize: the process is hosting a designer.</summary>
		public static bool DesignMode { get; set; }

		/// <summary>True for null and DBNull (and INullable values that are null).</summary>
		public static bool IsNull(object value)
		{
			System.Data.SqlTypes.INullable nullable = value as System.Data.SqlTypes.INullable;
			return value == null || value == DBNull.Value || (nullable != null && nullable.IsNull);
		}

		/// <summary>The number the text holds, 0 where it holds none.</summary>
		public static int ParseIntWith0(string text)
		{
			int value;
			return int.TryParse(text, out value) ? value : 0;
		}

		/// <summary>True where the two names are the same, ignoring case (database object names as the schema reports them).</summary>
		public static bool Compare(string a, string b)
		{
			return string.Compare(a, b, StringComparison.OrdinalIgnoreCase) == 0;
		}

		/// <summary>The name as SQL writes it: as it is where it is a plain upper-case identifier, else in double quotes (inner quotes doubled).</summary>
		public static string QuoteIdentifier(string name)
		{
			if (System.Text.RegularExpressions.Regex.IsMatch(name, @"^[A-Z][A-Z0-9_$#]*$"))
				return name;
			return "\"" + name.Replace("\"", "\"\"") + "\"";
		}

		/// <summary>True for a null or empty string.</summary>
		public static bool IsEmpty(string value)
		{
			return string.IsNullOrEmpty(value);
		}
	}
}
