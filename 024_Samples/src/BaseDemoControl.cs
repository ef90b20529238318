using System;
using System.Windows.Forms;

namespace Samples
{
	/// <summary>
	/// Base of the panels that the sample browser shows for a demo.
	/// </summary>
	public class BaseDemoControl : UserControl
	{
	}
}
