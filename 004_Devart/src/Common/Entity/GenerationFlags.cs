/*
 * Holds two settable boolean options, ValidateOnLoad and TrackChanges; the constructor sets both
 * to true, so a new instance starts with each option enabled until a caller turns it off.
 */
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Migrations.Model;
using System.Data.Entity.Migrations.Sql;
using System.Data.Entity.Spatial;


namespace Devart.Common.Entity
{
	/// <summary>
	/// Internal provider option.
	/// </summary>
	internal class GenerationFlags
	{
		public GenerationFlags()
		{
			ValidateOnLoad = true;
			TrackChanges = true;
		}

		public bool ValidateOnLoad { get; set; }

		public bool TrackChanges { get; set; }
	}
}
