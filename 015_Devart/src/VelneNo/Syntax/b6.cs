using System;
using System.Collections;

namespace VelneNo.Syntax
{
	/// <summary>
	/// Arguments of a node-expanding event: a says the node is being expanded, e receives the
	/// node's children and c whether it can expand.
	/// </summary>
	internal class b6 : EventArgs
	{
		public bool a;
		public bool c;
		public IList e;
	}
}
