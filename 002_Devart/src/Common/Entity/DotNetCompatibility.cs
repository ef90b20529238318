/*
 * Defines a bag of SQL generation settings, a static registry of shared option objects, and
 * several expression node types. ComponentRegistry builds one instance of each option type when
 * the type is first initialized and hands out those same instances through static getters, so
 * every caller that changes a setting changes it for all others in the process. The expression
 * classes pass a fixed kind (or, for ranges and lists, a caller-given kind) to their base and take
 * part in double dispatch: Visit, Accept and Rewrite each call the visitor or rewriter overload
 * for the node's own type.
 */
using System;
using System.Collections.Generic;

namespace Devart.Common.Entity
{
	/// <summary>
	/// Each setting has a getter and a setter overload with the same name; the constructor sets all
	/// flags to false and the flag set to Default, while the nullable return setting starts as
	/// null.
	/// </summary>
	internal class GenerationOptions
	{
		private bool useAliases;

		private bool quoteNames;

		private bool parameterized;

		private bool fullyQualified;

		private bool compactOutput;

		private bool? returnsNullable;

		private OptionFlags flags;

		public GenerationOptions()
		{
			UseAliases(false);
			QuoteNames(false);
			Parameterized(false);
			CompactOutput(false);
			Flags(OptionFlags.Default);
			FullyQualified(false);
		}

		public bool UseAliases()
		{
			return useAliases;
		}

		public void UseAliases(bool value)
		{
			useAliases = value;
		}

		public bool QuoteNames()
		{
			return quoteNames;
		}

		public void QuoteNames(bool value)
		{
			quoteNames = value;
		}

		public bool Parameterized()
		{
			return parameterized;
		}

		public void Parameterized(bool value)
		{
			parameterized = value;
		}

		public bool FullyQualified()
		{
			return fullyQualified;
		}

		public void FullyQualified(bool value)
		{
			fullyQualified = value;
		}

		public bool CompactOutput()
		{
			return compactOutput;
		}

		public void CompactOutput(bool value)
		{
			compactOutput = value;
		}

		public bool? ReturnsNullable()
		{
			return returnsNullable;
		}

		public void ReturnsNullable(bool? value)
		{
			returnsNullable = value;
		}

		public OptionFlags Flags()
		{
			return flags;
		}

		public void Flags(OptionFlags value)
		{
			flags = value;
		}

		/// <summary>
		/// True only when every bit of the given flag is set, so a combined flag needs all of its
		/// parts; a flag with no bits set always yields true.
		/// </summary>
		public bool HasFlag(OptionFlags flag)
		{
			return (Flags() & flag) == flag;
		}
	}
	/// <summary>
	/// Holds one shared instance of each option type; nothing here replaces them after type
	/// initialization, so callers edit the shared objects in place.
	/// </summary>
	internal class ComponentRegistry
	{
		private static SqlSyntaxOptions contextSettings;

		private static GenerationOptions generationOptions;

		private static EntityInsertOptions dmlOptions;

		private static ScriptOptions2 databaseScript;

		private static SchemaOptions workarounds;

		private static ScriptOptions codeFirstOptions;

		/// <summary>
		/// Private so the type is used only through its static members.
		/// </summary>
		private ComponentRegistry()
		{
		}

		/// <summary>
		/// Runs once per application domain, before any static member is first used, so every
		/// getter returns a non-null object.
		/// </summary>
		static ComponentRegistry()
		{
			SetContextSettings(new SqlSyntaxOptions());
			SetGenerationOptions(new GenerationOptions());
			SetDmlOptions(new EntityInsertOptions());
			SetDatabaseScript(new ScriptOptions2());
			SetWorkarounds(new SchemaOptions());
			SetCodeFirstOptions(new ScriptOptions());
			// IgnoreDboSchemaName is set once, at type initialization, from whether the framework
			// is loaded at that moment.
			Workarounds.SetIgnoreDboSchemaName(EntityFrameworkEnvironment.IsFrameworkLoaded());
		}

		public static SqlSyntaxOptions ContextSettings
		{
			get { return contextSettings; }
		}

		private static void SetContextSettings(SqlSyntaxOptions value)
		{
			contextSettings = value;
		}

		public static GenerationOptions GenerationOptions
		{
			get { return generationOptions; }
		}

		private static void SetGenerationOptions(GenerationOptions value)
		{
			generationOptions = value;
		}

		public static EntityInsertOptions DmlOptions
		{
			get { return dmlOptions; }
		}

		private static void SetDmlOptions(EntityInsertOptions value)
		{
			dmlOptions = value;
		}

		public static ScriptOptions2 DatabaseScript
		{
			get { return databaseScript; }
		}

		private static void SetDatabaseScript(ScriptOptions2 value)
		{
			databaseScript = value;
		}

		public static SchemaOptions Workarounds
		{
			get { return workarounds; }
		}

		private static void SetWorkarounds(SchemaOptions value)
		{
			workarounds = value;
		}

		public static ScriptOptions CodeFirstOptions
		{
			get { return codeFirstOptions; }
		}

		private static void SetCodeFirstOptions(ScriptOptions value)
		{
			codeFirstOptions = value;
		}
	}
	/// <summary>
	/// Fixes the node kind to Equality; otherwise behaves as a plain binary node.
	/// </summary>
	internal class EqualityExpression : BinaryExpression2
	{
		public EqualityExpression(DbExpression2 left, DbExpression2 right)
			: base(ExpressionKind2.Equality, left, right)
		{
		}

		/// <summary>
		/// Each node type overrides these three members so that overload resolution on the visitor
		/// selects the method for this exact type.
		/// </summary>
		public override void Visit(VoidExpressionVisitor visitor)
		{
			visitor.Visit(this);
		}

		public override TResultType Accept<TResultType>(ResultExpressionVisitor<TResultType> visitor)
		{
			return visitor.Visit(this);
		}

		public override DbExpression2 Rewrite(ExpressionRewriter rewriter)
		{
			return rewriter.Rewrite(this);
		}
	}
	/// <summary>
	/// Fixes the node kind to Relational.
	/// </summary>
	internal class ComparisonExpression : BinaryExpression2
	{
		public ComparisonExpression(DbExpression2 left, DbExpression2 right)
			: base(ExpressionKind2.Relational, left, right)
		{
		}

		public override void Visit(VoidExpressionVisitor visitor)
		{
			visitor.Visit(this);
		}

		public override TResultType Accept<TResultType>(ResultExpressionVisitor<TResultType> visitor)
		{
			return visitor.Visit(this);
		}

		public override DbExpression2 Rewrite(ExpressionRewriter rewriter)
		{
			return rewriter.Rewrite(this);
		}
	}
	/// <summary>
	/// Fixes the node kind to Arithmetic.
	/// </summary>
	internal class ArithmeticExpression : BinaryExpression2
	{
		public ArithmeticExpression(DbExpression2 left, DbExpression2 right)
			: base(ExpressionKind2.Arithmetic, left, right)
		{
		}

		public override void Visit(VoidExpressionVisitor visitor)
		{
			visitor.Visit(this);
		}

		public override TResultType Accept<TResultType>(ResultExpressionVisitor<TResultType> visitor)
		{
			return visitor.Visit(this);
		}

		public override DbExpression2 Rewrite(ExpressionRewriter rewriter)
		{
			return rewriter.Rewrite(this);
		}
	}
	/// <summary>
	/// Its kind is Or, which is the kind ConditionNormalizer checks for when it recurses into
	/// nested OR conditions.
	/// </summary>
	internal class LogicalExpression : BinaryExpression2
	{
		public LogicalExpression(DbExpression2 left, DbExpression2 right)
			: base(ExpressionKind2.Or, left, right)
		{
		}

		public override void Visit(VoidExpressionVisitor visitor)
		{
			visitor.Visit(this);
		}

		public override TResultType Accept<TResultType>(ResultExpressionVisitor<TResultType> visitor)
		{
			return visitor.Visit(this);
		}

		public override DbExpression2 Rewrite(ExpressionRewriter rewriter)
		{
			return rewriter.Rewrite(this);
		}
	}
	/// <summary>
	/// Fixes the node kind to Qualified and can also carry an optional table alias binding list,
	/// which stays null unless set.
	/// </summary>
	internal class QualifiedExpression : BinaryExpression2
	{
		private BindingListExpression tableAlias;

		public QualifiedExpression(DbExpression2 left, DbExpression2 right)
			: base(ExpressionKind2.Qualified, left, right)
		{
		}

		public BindingListExpression TableAlias()
		{
			return tableAlias;
		}

		public void TableAlias(BindingListExpression value)
		{
			tableAlias = value;
		}

		public override void Visit(VoidExpressionVisitor visitor)
		{
			visitor.Visit(this);
		}

		public override TResultType Accept<TResultType>(ResultExpressionVisitor<TResultType> visitor)
		{
			return visitor.Visit(this);
		}

		public override DbExpression2 Rewrite(ExpressionRewriter rewriter)
		{
			return rewriter.Rewrite(this);
		}
	}
	/// <summary>
	/// Unlike the binary nodes, the kind comes from the caller, and both operands are variable
	/// bindings rather than general expressions.
	/// </summary>
	internal class RangeExpression : DbExpression2
	{
		private VariableBinding leftOperand;

		private VariableBinding rightOperand;

		public RangeExpression(ExpressionKind2 kind, VariableBinding left, VariableBinding right)
			: base(kind)
		{
			LeftOperand(left);
			RightOperand(right);
		}

		public VariableBinding LeftOperand()
		{
			return leftOperand;
		}

		public void LeftOperand(VariableBinding value)
		{
			leftOperand = value;
		}

		public VariableBinding RightOperand()
		{
			return rightOperand;
		}

		public void RightOperand(VariableBinding value)
		{
			rightOperand = value;
		}

		public override void Visit(VoidExpressionVisitor visitor)
		{
			visitor.Visit(this);
		}

		public override TResultType Accept<TResultType>(ResultExpressionVisitor<TResultType> visitor)
		{
			return visitor.Visit(this);
		}

		public override DbExpression2 Rewrite(ExpressionRewriter rewriter)
		{
			return rewriter.Rewrite(this);
		}
	}
	/// <summary>
	/// The item list is stored by reference, so later changes to the caller's list are seen through
	/// Items.
	/// </summary>
	internal class InListExpression : ValueNodeBase
	{
		private List<DbExpression2> items;

		/// <summary>
		/// Shorter constructors pass None as the value type and the base class default flags.
		/// </summary>
		public InListExpression(ExpressionKind2 kind, List<DbExpression2> items)
			: this(kind, items, PrimitiveKind.None, ValueNodeBase.DefaultFlags)
		{
		}

		public InListExpression(ExpressionKind2 kind, List<DbExpression2> items, PrimitiveKind valueType)
			: this(kind, items, valueType, ValueNodeBase.DefaultFlags)
		{
		}

		public InListExpression(ExpressionKind2 kind, List<DbExpression2> items, PrimitiveKind valueType, int flags)
			: base(kind, valueType, flags)
		{
			SetItems(items);
		}

		public List<DbExpression2> Items()
		{
			return items;
		}

		private void SetItems(List<DbExpression2> value)
		{
			items = value;
		}

		public override void Visit(VoidExpressionVisitor visitor)
		{
			visitor.Visit(this);
		}

		public override TResultType Accept<TResultType>(ResultExpressionVisitor<TResultType> visitor)
		{
			return visitor.Visit(this);
		}

		public override DbExpression2 Rewrite(ExpressionRewriter rewriter)
		{
			return rewriter.Rewrite(this);
		}
	}
}
