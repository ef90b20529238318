namespace Devart.Common.Design
{
	/// <summary>The IDE version the designers run in (DesignHelpers.DetectIdeVersion). The lower-case names are the same versions under the names the tools helpers use.</summary>
	public enum VsVersion
	{
		UnKnown,
		VSNET2002,
		VSNET2003,
		VS2005,
		VS2008,
		VS2010,
		VS2011,
		VS2012,
		VS2013,
		VS2015,
		VS2017,
		VS2019,
		VS2022,
		vs2010 = VS2010,
		vs2012 = VS2012,
		vs2013 = VS2013,
		vs2015 = VS2015,
	}

	/// <summary>The program hosting the designers (DesignHelpers.HostKind).</summary>
	public enum DesignerMode
	{
		None,
		VisualStudio,
		_2005_Standard,
		Bds,
	}
}
