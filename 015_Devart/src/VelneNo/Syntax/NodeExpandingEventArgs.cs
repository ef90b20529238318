using System;
using System.Collections;

namespace VelneNo.Syntax
{
	/// <summary>
	/// Arguments of a node-expanding event: Expanding says the node is being expanded, Children
	/// receives the node's children and CanExpand whether it can expand.
	/// </summary>
	internal class NodeExpandingEventArgs : EventArgs
	{
		public bool Expanding;
		public bool CanExpand;
		public IList Children;
	}
}
