namespace VelneNo.Editor
{
	/// <summary>The saved header and footer formats of a print job, put back with a.</summary>
	internal class ei
	{
		public ScrollFlags HeaderFormat;
		public ScrollFlags FooterFormat;

		public ei()
		{
		}

		public ei(IPrintJob source)
		{
			HeaderFormat = source.HeaderFormat();
			FooterFormat = source.FooterFormat();
		}

		public void a(IPrintJob target)
		{
			target.SetHeaderFormat(HeaderFormat);
			target.SetFooterFormat(FooterFormat);
		}
	}
}
