/*
 * Component that creates its own empty Container when constructed; the constructor taking an
 * IContainer first adds this instance to that container before creating it.
 */
using System.ComponentModel;
using VelneNo.Syntax;
using VelneNo.Common;
using VelneNo.Editor;

namespace VelneNo.Editor
{
	[ToolboxItem(false)]
	internal class ContainerComponent : System.ComponentModel.Component
	{
		private System.ComponentModel.Container components;

		public ContainerComponent(System.ComponentModel.IContainer container)
			: base()
		{
			container.Add(this);
			this.InitializeComponent();
		}

		public ContainerComponent()
			: base()
		{
			this.InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
	}
}
