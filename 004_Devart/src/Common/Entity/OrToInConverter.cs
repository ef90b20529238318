/*
 * Rewrites an OR tree of equality tests against one property into a single IN list. TryConvert
 * walks the OR and gathers the property, each constant and each existing IN into one current IN
 * node. It fails at the first branch with another shape, another property, another type kind, or a
 * list that would exceed the limit. Successful INs accumulate in a list shared across calls.
 * Separately, registered collections that are over the limit can later be split into an OR chain
 * of smaller collections.
 */
namespace Devart.Common.Entity
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	internal partial class OrToInConverter
	{
		/// <summary>
		/// Type kind of the first constant or merged IN. Default means none has been seen yet, and
		/// every later value must match this kind.
		/// </summary>
		private PrimitiveTypeKind currentTypeKind;
		/// <summary>
		/// The IN node currently being built, reached only through GetCurrentIn and SetCurrentIn.
		/// </summary>
		private TypeArgumentExpression jd;
		/// <summary>
		/// Every IN produced by a successful conversion. Reset does not clear it, so it keeps
		/// growing across TryConvert calls.
		/// </summary>
		private List<TypeArgumentExpression> je;
		/// <summary>
		/// Owner and collection pairs queued by RegisterCollection. It stays null until the first
		/// registration made with splitting enabled.
		/// </summary>
		private List<KeyValuePair<ExpressionNode, CollectionExpression>> jf;

		public OrToInConverter()
		{
			this.SetInExpressions(new List<TypeArgumentExpression>());
		}

		/// <summary>
		/// Reset discards any half-built IN from a previous call. The Contains check is needed
		/// because MergeIn can adopt an IN that is already in the list as the current one, and that
		/// IN must not be added twice.
		/// </summary>
		public bool TryConvert(OrExpression expression)
		{
			this.Reset();
			bool converted = this.CollectOr(expression);
			if (converted && !this.GetInExpressions().Contains(this.GetCurrentIn()))
			{
				this.GetInExpressions().Add(this.GetCurrentIn());
			}
			return converted;
		}

		/// <summary>
		/// Does nothing unless splitting is enabled. The owner is kept so that
		/// SplitLargeCollections can later replace the collection inside it.
		/// </summary>
		public void RegisterCollection(ExpressionNode owner, CollectionExpression collection)
		{
			if (this.IsSplitEnabled())
			{
				if (this.GetPendingCollections() == null)
				{
					this.SetPendingCollections(new List<KeyValuePair<ExpressionNode, CollectionExpression>>());
				}
				this.GetPendingCollections().Add(new KeyValuePair<ExpressionNode, CollectionExpression>(owner, collection));
			}
		}

		private void Reset()
		{
			this.SetCurrentIn(null);
			this.currentTypeKind = PrimitiveTypeKind.Default;
		}

		/// <summary>
		/// Both sides must be OR, Equals or IN before anything is collected; any other kind, such
		/// as NotEquals, fails the whole conversion.
		/// </summary>
		private bool CollectOr(OrExpression expression)
		{
			return expression.GetLeft().IsAnyKind(new DbExpressionKind[] { DbExpressionKind.Or, DbExpressionKind.Equals, DbExpressionKind.In }) && expression.GetRight().IsAnyKind(new DbExpressionKind[] { DbExpressionKind.Or, DbExpressionKind.Equals, DbExpressionKind.In }) && this.CollectOperands(expression.GetLeft(), expression.GetRight());
		}

		/// <summary>
		/// When only the right side is an IN, it is collected first, so it becomes the current IN
		/// and fixes the type kind. Example: for x = 1 OR x IN (2, 3), the IN is adopted, x matches
		/// its property, and 1 is appended, giving x IN (2, 3, 1).
		/// </summary>
		private bool CollectOperands(ExpressionNode left, ExpressionNode right)
		{
			if (!right.IsKind(DbExpressionKind.In) || left.IsKind(DbExpressionKind.In))
			{
				if (!this.Collect(left))
				{
					return false;
				}
				return this.Collect(right);
			}
			else
			{
				if (!this.Collect(right))
				{
					return false;
				}
				return this.Collect(left);
			}
		}

		private bool Collect(ExpressionNode expression)
		{
			DbExpressionKind kind = expression.ExpressionKind;
			switch (kind)
			{
				case DbExpressionKind.Or:
					return this.CollectOr(expression as OrExpression);
				case DbExpressionKind.Equals:
					return this.CollectEquality(expression as EqualityExpression);
				case DbExpressionKind.Property:
					return this.CollectProperty(expression as PropertyExpression);
				case DbExpressionKind.Constant:
					return this.CollectConstant(expression as ConstantExpression);
				case DbExpressionKind.Cast:
					return this.CollectCast(expression as CastExpression2);
				case DbExpressionKind.In:
					TypeArgumentExpression inExpression = expression as TypeArgumentExpression;
					return inExpression != null && this.MergeIn(inExpression);
			}
			throw ErrorFactory.Unexpected(expression.ExpressionKind);
		}

		/// <summary>
		/// Accepts only a property compared with a constant or a cast, in either order; comparing
		/// two properties or two constants fails.
		/// </summary>
		private bool CollectEquality(EqualityExpression expression)
		{
			return (expression.GetLeft().IsKind(DbExpressionKind.Property) && expression.GetRight().IsAnyKind(new DbExpressionKind[] { DbExpressionKind.Constant, DbExpressionKind.Cast }) || expression.GetLeft().IsAnyKind(new DbExpressionKind[] { DbExpressionKind.Constant, DbExpressionKind.Cast }) && expression.GetRight().IsKind(DbExpressionKind.Property)) && this.CollectOperands(expression.GetLeft(), expression.GetRight());
		}

		/// <summary>
		/// The first property seen is stored on the current IN, and every later property must match
		/// it by IsSameProperty.
		/// </summary>
		private bool CollectProperty(PropertyExpression property)
		{
			if (this.GetCurrentIn() == null)
			{
				this.SetCurrentIn(new TypeArgumentExpression());
			}
			if (this.GetCurrentIn().GetPropertyArgument() == null)
			{
				this.GetCurrentIn().SetPropertyArgument(property);
				return true;
			}
			return this.IsSameProperty(this.GetCurrentIn().GetPropertyArgument(), property);
		}

		private bool CollectCast(CastExpression2 cast)
		{
			if (cast.GetOperand().IsKind(DbExpressionKind.Constant))
			{
				ConstantExpression constant = (ConstantExpression)cast.GetOperand();
				return this.CollectConstant(constant);
			}
			return false;
		}

		private bool CollectConstant(ConstantExpression constant)
		{
			// Binary values are refused, and so are SByte and the enum member right after it: the
			// unsigned difference is 0 or 1 only for those two, while kinds below SByte wrap
			// around to large values.
			PrimitiveTypeKind typeKind = constant.GetTypeKind();
			if (typeKind == PrimitiveTypeKind.Binary || (uint)(typeKind - PrimitiveTypeKind.SByte) <= 1u)
			{
				return false;
			}
			return this.AddConstant(constant);
		}

		/// <summary>
		/// With a limit of 3 and three constants already held, a fourth constant returns false and
		/// the conversion fails. A negative limit means there is no cap.
		/// </summary>
		private bool AddConstant(ConstantExpression constant)
		{
			if (this.currentTypeKind == PrimitiveTypeKind.Default)
			{
				this.currentTypeKind = constant.GetTypeKind();
			}
			else
			{
				if (this.currentTypeKind != constant.GetTypeKind())
				{
					return false;
				}
			}
			if (this.GetCurrentIn() == null)
			{
				this.SetCurrentIn(new TypeArgumentExpression());
			}
			if (this.GetMaxInListSize() < 0 || this.GetCurrentIn().GetArguments().Count < this.GetMaxInListSize())
			{
				this.GetCurrentIn().GetArguments().Add((ExpressionNode)constant);
				return true;
			}
			return false;
		}

		/// <summary>
		/// An existing IN that is already at the limit is never merged. Example with a limit of 5:
		/// a current IN of 3 items and an incoming IN of 3 fail, because 3 + 3 &gt; 5; with 2
		/// incoming items the lists merge and the incoming node leaves the shared list.
		/// </summary>
		private bool MergeIn(TypeArgumentExpression inExpression)
		{
			if (inExpression.GetArguments().Count == 0)
			{
				throw new InvalidOperationException("Unexpected empty InExpression.");
			}
			if (this.GetMaxInListSize() > 0 && inExpression.GetArguments().Count >= this.GetMaxInListSize())
			{
				return false;
			}
			if (this.GetCurrentIn() == null)
			{
				this.SetCurrentIn(inExpression);
				this.currentTypeKind = inExpression.GetTypeKind();
				return true;
			}
			if (!this.IsSameProperty(this.GetCurrentIn().GetPropertyArgument(), inExpression.GetPropertyArgument()))
			{
				return false;
			}
			if (this.currentTypeKind != inExpression.GetTypeKind())
			{
				return false;
			}
			if (this.GetMaxInListSize() > 0 && this.GetCurrentIn().GetArguments().Count + inExpression.GetArguments().Count > this.GetMaxInListSize())
			{
				return false;
			}
			this.GetCurrentIn().GetArguments().AddRange(inExpression.GetArguments());
			this.GetInExpressions().Remove(inExpression);
			return true;
		}

		/// <summary>
		/// Two properties match when names agree and both instances are the same variable, or both
		/// are properties that match by these same rules; any other instance shape never matches.
		/// </summary>
		private bool IsSameProperty(PropertyExpression first, PropertyExpression second)
		{
			if (second == null)
			{
				return false;
			}
			if (first.PropertyName != second.PropertyName)
			{
				return false;
			}
			VariableReferenceExpression firstVariable = first.Instance as VariableReferenceExpression;
			VariableReferenceExpression secondVariable = second.Instance as VariableReferenceExpression;
			if (firstVariable != null && secondVariable != null)
			{
				return firstVariable.GetVariableName() == secondVariable.GetVariableName();
			}
			PropertyExpression firstInstance = first.Instance as PropertyExpression;
			PropertyExpression secondInstance = second.Instance as PropertyExpression;
			return firstInstance != null && secondInstance != null && this.IsSameProperty(firstInstance, secondInstance);
		}

		/// <summary>
		/// Each chunk holds at most the limit and copies the original collection's expression, and
		/// the chunks are chained left-deep. Example with limit 2 and items a to e: [a,b] becomes
		/// Left, [c,d] becomes Right, then [e] wraps the pair as Or(Or([a,b],[c,d]),[e]).
		/// </summary>
		public void SplitLargeCollections()
		{
			if (this.IsSplitEnabled() && this.GetPendingCollections() != null)
			{
				foreach (KeyValuePair<ExpressionNode, CollectionExpression> pair in this.GetPendingCollections())
				{
					ExpressionNode owner = pair.Key;
					CollectionExpression collection = pair.Value;
					if (collection.GetArguments().Count > this.GetMaxInListSize())
					{
						int chunkNumber = 1;
						int itemNumber = 1;
						CollectionExpression chunk = null;
						// Both sides start null and are filled as chunks close. The collection is
						// over the limit, so at least two chunks exist, and Left and Right always
						// get set.
						OrExpression orExpression = new OrExpression(null, null);
						foreach (ExpressionNode item in collection.GetArguments())
						{
							if (itemNumber <= this.GetMaxInListSize())
							{
								if (chunk == null)
								{
									chunk = new CollectionExpression();
									chunk.SetExpression(collection.GetExpression());
								}
								chunk.GetArguments().Add(item);
								itemNumber++;
							}
							else
							{
								if (chunkNumber == 1)
								{
									orExpression.SetLeft(chunk);
								}
								else
								{
									if (chunkNumber == 2)
									{
										orExpression.SetRight(chunk);
									}
									else
									{
										orExpression = new OrExpression(orExpression, chunk);
									}
								}
								chunkNumber++;
								chunk = new CollectionExpression();
								chunk.SetExpression(collection.GetExpression());
								chunk.GetArguments().Add(item);
								itemNumber = 2;
							}
						}
						if (chunk != null)
						{
							if (chunkNumber == 2)
							{
								orExpression.SetRight(chunk);
							}
							else
							{
								orExpression = new OrExpression(orExpression, chunk);
							}
						}
						// The owner is patched in place: the operand of a unary, the predicate of
						// a filter, or whichever side of a binary holds this exact collection
						// reference. Any other owner type throws.
						UnaryExpression unary = owner as UnaryExpression;
						if (unary != null)
						{
							unary.SetOperand(orExpression);
						}
						else
						{
							FilterExpression filter = owner as FilterExpression;
							if (filter != null)
							{
								filter.SetPredicate(orExpression);
							}
							else
							{
								BinaryExpression binary = owner as BinaryExpression;
								if (binary == null)
								{
									throw new InvalidOperationException("Unexpected expression type.");
								}
								if (binary.GetLeft() == collection)
								{
									binary.SetLeft(orExpression);
								}
								else
								{
									binary.SetRight(orExpression);
								}
							}
						}
					}
				}
			}
		}

		protected virtual int GetMaxInListSize()
		{
			return -1;
		}

		/// <summary>
		/// False by default, which makes RegisterCollection and SplitLargeCollections do nothing.
		/// </summary>
		public virtual bool IsSplitEnabled()
		{
			return false;
		}

		internal TypeArgumentExpression GetCurrentIn()
		{
			return this.jd;
		}

		private void SetCurrentIn(TypeArgumentExpression value)
		{
			this.jd = value;
		}

		internal List<TypeArgumentExpression> GetInExpressions()
		{
			return this.je;
		}

		private void SetInExpressions(List<TypeArgumentExpression> value)
		{
			this.je = value;
		}

		private List<KeyValuePair<ExpressionNode, CollectionExpression>> GetPendingCollections()
		{
			return this.jf;
		}

		private void SetPendingCollections(List<KeyValuePair<ExpressionNode, CollectionExpression>> value)
		{
			this.jf = value;
		}
	}
}
