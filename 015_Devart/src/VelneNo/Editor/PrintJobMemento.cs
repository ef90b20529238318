namespace VelneNo.Editor
{
	/// <summary>The saved header and footer formats of a print job, put back with Apply.</summary>
	internal class PrintJobMemento
	{
		public ScrollFlags HeaderFormat;
		public ScrollFlags FooterFormat;

		public PrintJobMemento()
		{
		}

		public PrintJobMemento(IPrintJob source)
		{
			HeaderFormat = source.HeaderFormat();
			FooterFormat = source.FooterFormat();
		}

		public void Apply(IPrintJob target)
		{
			target.SetHeaderFormat(HeaderFormat);
			target.SetFooterFormat(FooterFormat);
		}
	}
}
