using VelneNo.Syntax.Parsers;

namespace VelneNo.Syntax.Parsers
{
	/// <summary>
	/// The ASTree item builder which extends from SimpleASTBuilder adding
	/// some basic semantics building.
	/// </summary>
	internal class BetterASTBuilder : yi
	{
		/// <summary>
		/// The constructor.
		/// </summary>
		/// <param name="buildOnlySemicritical">
		/// If true, the semicritical tokens will not be used to create 
		/// building semantics.
		/// </param>
		/// <param name="data">The metadata.</param>
		public BetterASTBuilder(bool buildOnlySemicritical, cr data) :
			base(buildOnlySemicritical, data)
		{ }

		protected override bool t(co item)
		{
			return base.t(item) || item.j() == null;
		}

		protected override co b(cr data, co item)
		{
			if (item == p().c())
				return data.c();
			return base.b(data, item);
		}

		protected override void b(bs tree, co item, string text, ca context)
		{
			base.b(tree, item, text, context);			
			if ((item.l() & ck.f) != 0) this.c(tree, item, text, context);
			if (item.i() == 8 && item.s())
			{
				foreach (co child in item.p())
				{
					this.b(tree, child, text, context);
				}
			}			
		}
	}
}
