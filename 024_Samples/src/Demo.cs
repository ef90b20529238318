using System;
using System.Data;

namespace Samples
{
	/// <summary>
	/// One sample of the browser: its name and descriptions, the script that makes its database
	/// objects and the one that removes them, and the control that shows it.
	/// </summary>
	public abstract class Demo
	{
		private readonly string name;
		private readonly string shortDescription;
		private readonly string fullDescription;

		protected Demo(string name, string shortDescription, string fullDescription)
		{
			this.name = name;
			this.shortDescription = shortDescription;
			this.fullDescription = fullDescription;
		}

		public string Name { get { return name; } }

		public string ShortDescription { get { return shortDescription; } }

		public string FullDescription { get { return fullDescription; } }

		/// <summary>Script that makes the objects the demo works on; null when it needs none.</summary>
		public virtual string CreateSql { get { return null; } }

		/// <summary>Script that removes what CreateSql made; null when there is nothing to remove.</summary>
		public virtual string DropSql { get { return null; } }

		protected abstract BaseDemoControl CreateDemoControl(IDbConnection connection);

		/// <summary>Makes the demo's control bound to the given connection.</summary>
		public BaseDemoControl GetDemoControl(IDbConnection connection)
		{
			return CreateDemoControl(connection);
		}

		public override string ToString()
		{
			return name;
		}
	}
}
