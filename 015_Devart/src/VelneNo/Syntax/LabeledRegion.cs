/*
 * A Segment between two points that carries a text label, a level and an enabled flag. The
 * constructor without an enabled argument sets the flag to true, and the parameterless one leaves
 * text null, level 0 and enabled false. Label and Prefix both return the text, but Prefix is
 * virtual so a subclass can hide it.
 */
using System.Drawing;
using VelneNo.Common;

namespace VelneNo.Syntax
{
	internal partial class LabeledRegion : Segment, ITokenInfo, Extent
	{
		private string text;
		private int level;
		private bool enabled;

		public LabeledRegion()
		{
		}

		public LabeledRegion(Point start, Point end, int level, string text) : base(start, end)
		{
			this.text = text;
			this.level = level;
			this.enabled = true;
		}

		public LabeledRegion(Point start, Point end, int level, string text, bool enabled) : base(start, end)
		{
			this.text = text;
			this.level = level;
			this.enabled = enabled;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string Label()
		{
			return this.text;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void Text(string value)
		{
			this.text = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual string Prefix()
		{
			return this.text;
		}

		/// <summary>
		/// Reports the enabled flag; CheckableItem overrides it and the setter to notify its host.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual bool Start()
		{
			return this.enabled;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void Start(bool value)
		{
			this.enabled = value;
		}

		/// <summary>
		/// Through ITokenInfo, End(int) sets the level, the same field that the public End()
		/// returns.
		/// </summary>
		void ITokenInfo.End(int value)
		{
			this.Level(value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int End()
		{
			return this.level;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void Level(int value)
		{
			this.level = value;
		}
	}
}
