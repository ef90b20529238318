using System.IO;

namespace VelneNo.Syntax
{
	/// <summary>
	/// Snapshot of a syntax component (its scheme as written by SaveToWriter, and its revision),
	/// taken through CreateState and put back by assigning it to CreateState.
	/// </summary>
	internal class ComponentState
	{
		private string scheme;
		private int revision;

		public ComponentState(SyntaxComponent component)
		{
			StringWriter writer = new StringWriter();
			component.SaveToWriter(writer);
			scheme = writer.ToString();
			revision = component.Revision;
		}

		public void Restore(SyntaxComponent component)
		{
			if (scheme.Length > 0)
				component.LoadFromReader2(new StringReader(scheme));
			component.Revision = revision;
		}
	}
}
