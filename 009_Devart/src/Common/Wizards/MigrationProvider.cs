using System;

namespace Devart.Common.Wizards
{
	/// <summary>
	/// The client libraries a project can be migrated from. CodeMigratorBase runs one rewrite pass
	/// for each flag set.
	/// </summary>
	[Flags]
	internal enum MigrationProvider
	{
		None = 0,
		FromODBC = 0x01,
		FromOLEDB = 0x02,
		FromMONC = 0x04,
		FromONDP = 0x08,
		FromMONDP = 0x10,
		FromSQLC = 0x20,
		FromDB2 = 0x40
	}
}
