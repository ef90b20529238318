/*
 * Static argument checks that throw when a value is null, when a string is null, empty or
 * whitespace, or when a string is empty but not null.
 */
using System;
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Migrations.Model;
using System.Data.Entity.Migrations.Sql;
using System.Data.Entity.Spatial;


namespace Devart.Common.Entity
{
	internal static class ArgumentGuard
	{
		public static void RequireNotNull(object value, string name)
		{
			if (value == null)
			{
				throw new ArgumentNullException(name);
			}
		}

		public static void RequireNotBlank(string value, string name)
		{
			if (string.IsNullOrWhiteSpace(value))
			{
				throw new ArgumentNullException(name);
			}
		}

		public static void RequireNotEmpty(string value, string name)
		{
			// Null passes here; only a zero-length string throws, and it throws ArgumentException
			// rather than ArgumentNullException.
			if (value != null && value.Length == 0)
			{
				throw new ArgumentException(name);
			}
		}

		public static T RequireValue<T>(T value, string name)
		{
			RequireNotNull(value, name);
			return value;
		}
	}
}
