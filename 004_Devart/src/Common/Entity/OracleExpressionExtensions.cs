/*
 * Defines internal expression-tree nodes and DDL action objects for the entity layer. Nodes such
 * as filters, projections, casts, property accesses and IN-style collections each route Accept to
 * the matching Visit overload of a void, generic or rewriting visitor, so traversal logic lives in
 * the visitors rather than the nodes. The action classes are mostly mutable holders for names,
 * flags and column lists, and their Accept forwards to an ActionVisitor. Several action classes
 * expose their schema, name and alias through IQualifiedName under different field names. Most
 * action types are built through static Create methods over protected constructors and then filled
 * by setters.
 */
using System.Text;
using System.Collections.Generic;
using System;

namespace Devart.Common.Entity
{
	#region TypeArgumentExpression

	/// <summary>
	/// An IN-kind collection node whose type kind and size are read from its first argument, which
	/// must be a ConstantExpression. Its tested expression must be a PropertyExpression when read
	/// through GetPropertyArgument. Both values are read-only: setting them directly or through
	/// TypedExpression throws NotSupportedException.
	/// </summary>
	internal class TypeArgumentExpression : CollectionExpression, TypedExpression
	{
		#region .ctor

		/// <summary>
		/// Relies on the base constructor, so a new instance has no expression and an empty
		/// argument list.
		/// </summary>
		public TypeArgumentExpression()
		{
		}
		#endregion 

		#region PropertyArgument

		public PropertyExpression GetPropertyArgument()
		{
			// The cast throws InvalidCastException if the stored expression is another node type,
			// and yields null if no expression was set.
			return (PropertyExpression)this.GetExpression();
		}

		public void SetPropertyArgument(PropertyExpression value)
		{
			// Accepts any PropertyExpression, including null, with no check; the type is enforced
			// only when the value is read back.
			base.SetExpression(value);
		}

		#endregion 

		#region TypeKind

		public PrimitiveTypeKind GetTypeKind()
		{
			// Computed on every call, so it follows later changes to the first argument; it throws
			// InvalidOperationException while the argument list is empty.
			return GetFirstArgument().GetTypeKind();
		}

		/// <summary>
		/// Explicit interface implementation: callers holding a TypedExpression get the same
		/// read-only behaviour, so this setter always throws.
		/// </summary>
		PrimitiveTypeKind TypedExpression.PrimitiveTypeKind
		{
			get { return this.GetTypeKind(); }
			set { this.SetTypeKind(value); }
		}

		public void SetTypeKind(PrimitiveTypeKind value)
		{
			throw new NotSupportedException();
		}

		#endregion 

		#region Size

		public int GetSize()
		{
			return GetFirstArgument().GetSize();
		}

		/// <summary>
		/// DatabaseSpecificType maps to the first argument's size, not to a field of this node;
		/// setting it throws just as SetSize does.
		/// </summary>
		int TypedExpression.DatabaseSpecificType
		{
			get { return this.GetSize(); }
			set { this.SetSize(value); }
		}

		public void SetSize(int value)
		{
			throw new NotSupportedException();
		}

		#endregion 

		#region First argument


		/// <summary>
		/// Shared guard for GetTypeKind and GetSize. An empty list gives a clear
		/// InvalidOperationException instead of an index error, while a first element that is not a
		/// ConstantExpression still fails with InvalidCastException. Arguments after index 0 are
		/// ignored here.
		/// </summary>
		private ConstantExpression GetFirstArgument()
		{
			if (this.GetArguments().Count == 0)
			{
				throw new InvalidOperationException("Empty Arguments collection.");
			}
			return (ConstantExpression)this.GetArguments()[0];
		}


		#endregion
	}
	#endregion 
	#region CollectionExpression

	/// <summary>
	/// Node of kind In that pairs one tested expression with a list of candidate nodes; it carries
	/// no type information of its own.
	/// </summary>
	internal class CollectionExpression : ExpressionNode
	{
		private ExpressionNode expression;
		/// <summary>
		/// The list object is fixed after construction because its setter is private; callers
		/// change membership by mutating the list returned from GetArguments.
		/// </summary>
		private List<ExpressionNode> arguments;

		#region Constructors

		/// <summary>
		/// Starts with no tested expression and a fresh empty list, so GetArguments does not return
		/// null for nodes built this way.
		/// </summary>
		public CollectionExpression()
			: this(null, new List<ExpressionNode>())
		{}

		/// <summary>
		/// The list passed in is kept by reference, so later changes the caller makes to it show up
		/// in this node.
		/// </summary>
		public CollectionExpression(ExpressionNode argument, List<ExpressionNode> arguments) : base(DbExpressionKind.In)
		{
			this.SetExpression(argument);
			this.SetArguments(arguments);
		}

		#endregion

		#region Expression, Arguments

		public ExpressionNode GetExpression()
		{
			return this.expression;
		}

		public void SetExpression(ExpressionNode value)
		{
			this.expression = value;
		}

		public List<ExpressionNode> GetArguments()
		{
			return this.arguments;
		}

		private void SetArguments(List<ExpressionNode> value)
		{
			this.arguments = value;
		}

		#endregion

		#region Visitor pattern members

		/// <summary>
		/// Each Accept overload dispatches to the visitor's Visit overload for this exact type. The
		/// DbExpressionVisitor2 form returns whatever node the visitor produces for this one.
		/// </summary>
		public override void Accept(VoidExpressionVisitor visitor)
		{
			visitor.Visit(this);
		}

		public override T Accept<T>(ExpressionVisitor<T> visitor)
		{
			return visitor.Visit(this);
		}

		public override ExpressionNode Accept(DbExpressionVisitor2 visitor)
		{
			return visitor.Visit(this);
		}

		#endregion
	}
	#endregion 
	#region PropertyExpression

	/// <summary>
	/// Member access of kind Property: a property name read from an optional Instance node, with
	/// the type kind and precision passed to TypedValueExpression. The two shorter constructors
	/// fill in PrimitiveTypeKind.Default and TypedValueExpression.DefaultSize.
	/// </summary>
	internal class PropertyExpression : TypedValueExpression
	{
		private ExpressionNode instance;
		/// <summary>
		/// Defaults to false; no constructor sets it, so callers must assign it after creation.
		/// </summary>
		private bool isNullable;
		private string propertyName;

		#region .ctor

		public PropertyExpression(string name, ExpressionNode instance) : this(name, instance, PrimitiveTypeKind.Default, TypedValueExpression.DefaultSize) { }
		public PropertyExpression(string name, ExpressionNode instance, PrimitiveTypeKind typeKind) : this(name, instance, typeKind, TypedValueExpression.DefaultSize) { }

		public PropertyExpression(string name, ExpressionNode instance, PrimitiveTypeKind typeKind, int precision) : base(DbExpressionKind.Property, typeKind, precision)
		{
			this.PropertyName = name;
			this.Instance = instance;
		}

		#endregion

		#region Instance

		public ExpressionNode Instance
		{
			get
			{
				return this.instance;
			}
			set
			{
				this.instance = value;
			}
		}

		#endregion

		#region KeyValuePair conversion

		/// <summary>
		/// Static helper that rejects a null node before delegating to AsKeyValuePair.
		/// </summary>
		public static KeyValuePair<string, ExpressionNode> ToKeyValuePair(PropertyExpression prop)
		{
			if (prop == null)
			{
				throw new ArgumentNullException("value");
			}
			return prop.AsKeyValuePair();
		}

		public KeyValuePair<string, ExpressionNode> AsKeyValuePair()
		{
			// The key is the bare property name, not Identity, so same-named properties on
			// different owners produce equal keys. The value is this node itself.
			return new KeyValuePair<string, ExpressionNode>(this.PropertyName, this);
		}

		#endregion 

		#region Properties

		public bool IsNullable
		{
			get
			{
				return this.isNullable;
			}
			set
			{
				this.isNullable = value;
			}
		}
		public string PropertyName
		{
			get
			{
				return this.propertyName;
			}
			set
			{
				this.propertyName = value;
			}
		}

		/// <summary>
		/// Yields null when there is no instance, the variable name when the instance is a variable
		/// reference, and the parent's property name when it is a property. Any other instance kind
		/// gives an empty string. Only one level is used: for a.b.c the owner of c is b, not a.b.
		/// </summary>
		public string Owner
		{
			get
			{
				if (this.Instance == null)
				{
					return null;
				}

				StringBuilder sb = new StringBuilder(100);

				if (this.Instance.IsKind(DbExpressionKind.VariableReference))
				{
					VariableReferenceExpression ex = (VariableReferenceExpression)this.Instance;
					sb.Append(ex.GetVariableName());
				}
				else if (this.Instance.IsKind(DbExpressionKind.Property))
				{
					PropertyExpression prop = (PropertyExpression)this.Instance;
					sb.Append(prop.PropertyName);
				}

				return sb.ToString();
			}
		}

		/// <summary>
		/// Builds a dotted name from Owner and PropertyName. Example: instance variable t with
		/// property Name gives "t.Name". An instance of another kind gives an empty owner, so the
		/// result is just "Name", the same as with no instance at all.
		/// </summary>
		public string Identity
		{
			get
			{
				if (this.Instance == null)
				{
					return this.PropertyName;
				}

				StringBuilder sb = new StringBuilder(100);

				string owner = this.Owner;

				if (!string.IsNullOrEmpty(owner))
				{
					sb.Append(owner);
					sb.Append('.');
				}
				sb.Append(this.PropertyName);

				return sb.ToString();
			}
		}

		#endregion

		#region Visitor pattern members

		public override void Accept(VoidExpressionVisitor visitor)
		{
			visitor.Visit(this);
		}

		public override T Accept<T>(ExpressionVisitor<T> visitor)
		{
			return visitor.Visit(this);
		}

		public override ExpressionNode Accept(DbExpressionVisitor2 visitor)
		{
			return visitor.Visit(this);
		}
		#endregion
	}
	#endregion 
	#region CastExpression2

	/// <summary>
	/// Node of kind Cast holding the operand to convert. The target type kind and precision live in
	/// the TypedValueExpression base and default to PrimitiveTypeKind.Default and DefaultSize.
	/// </summary>
	internal class CastExpression2 : TypedValueExpression
	{
		private ExpressionNode operand;
		/// <summary>
		/// False unless SetIsExplicit is called; its accessors are internal, so only code in this
		/// assembly can mark a cast explicit.
		/// </summary>
		private bool isExplicit;

		#region .ctor

		public CastExpression2(ExpressionNode argument) : this(argument, PrimitiveTypeKind.Default, TypedValueExpression.DefaultSize) { }
		public CastExpression2(ExpressionNode argument, PrimitiveTypeKind typeKind) : this(argument, typeKind, TypedValueExpression.DefaultSize) { }

		public CastExpression2(ExpressionNode argument, PrimitiveTypeKind typeKind, int precision) : base(DbExpressionKind.Cast, typeKind, precision)
		{
			this.SetOperand(argument);
		}

		#endregion

		#region Operand

		public ExpressionNode GetOperand()
		{
			return this.operand;
		}

		public void SetOperand(ExpressionNode value)
		{
			this.operand = value;
		}
		#endregion 
		#region IsExplicit

		internal bool GetIsExplicit()
		{
			return this.isExplicit;
		}

		internal void SetIsExplicit(bool value)
		{
			this.isExplicit = value;
		}

		#endregion

		#region Visitor pattern members

		public override void Accept(VoidExpressionVisitor visitor)
		{
			visitor.Visit(this);
		}

		public override T Accept<T>(ExpressionVisitor<T> visitor)
		{
			return visitor.Visit(this);
		}

		public override ExpressionNode Accept(DbExpressionVisitor2 visitor)
		{
			return visitor.Visit(this);
		}

		#endregion
	}
	#endregion 
	#region FilterExpression

	/// <summary>
	/// Node of kind Filter: a predicate evaluated against the input bound by a VariableReference.
	/// Neither value is checked for null on construction or in the setters.
	/// </summary>
	internal class FilterExpression : ExpressionNode
	{
		private VariableReference binding;
		private ExpressionNode predicate;

		#region Constructors
		public FilterExpression(VariableReference input, ExpressionNode predicate) : base(DbExpressionKind.Filter)
		{
			this.SetBinding(input);
			this.SetPredicate(predicate);
		}
		#endregion 
		#region Binding, Predicate

		public VariableReference GetBinding()
		{
			return this.binding;
		}

		public void SetBinding(VariableReference value)
		{
			this.binding = value;
		}

		public ExpressionNode GetPredicate()
		{
			return this.predicate;
		}

		public void SetPredicate(ExpressionNode value)
		{
			this.predicate = value;
		}

		#endregion

		#region Visitor pattern members

		public override void Accept(VoidExpressionVisitor visitor)
		{
			visitor.Visit(this);
		}

		public override T Accept<T>(ExpressionVisitor<T> visitor)
		{
			return visitor.Visit(this);
		}

		public override ExpressionNode Accept(DbExpressionVisitor2 visitor)
		{
			return visitor.Visit(this);
		}
		#endregion
	}
	#endregion 
}

namespace Devart.Data.Oracle.Entity
{
	#region OracleStringTypeProvider

	/// <summary>
	/// Keeps one shared instance, created by the static constructor, and narrows the
	/// UnionAllFlattener base to the String type kind by supplying its own rewriter.
	/// </summary>
	internal class OracleStringTypeProvider : Devart.Common.Entity.UnionAllFlattener
	{
		internal static readonly OracleStringTypeProvider Instance;

		private OracleStringTypeProvider()
		{
		}

		/// <summary>
		/// Returns a new StringKindFactory on every call, so each rewriter gets its own kinds
		/// array.
		/// </summary>
		protected override Devart.Common.Entity.UnionAllFlattener.UnionAllRewriter GetRewriter()
		{
			return new OracleStringTypeProvider.StringKindFactory();
		}

		static OracleStringTypeProvider()
		{
			Instance = new OracleStringTypeProvider();
		}
		#region Nested classes

		protected class StringKindFactory : Devart.Common.Entity.UnionAllFlattener.UnionAllRewriter
		{
			/// <summary>
			/// Holds exactly one entry, PrimitiveTypeKind.String. The array is returned by
			/// reference, so a caller that writes into it changes the list for that rewriter only.
			/// </summary>
			private Devart.Common.Entity.PrimitiveTypeKind[] supportedKinds;

			public StringKindFactory()
			{
				this.supportedKinds = new Devart.Common.Entity.PrimitiveTypeKind[]
					{
						Devart.Common.Entity.PrimitiveTypeKind.String
					};
			}

			protected override Devart.Common.Entity.PrimitiveTypeKind[] GetSupportedKinds()
			{
				return this.supportedKinds;
			}
		}

		#endregion
	}
	#endregion 
}

namespace Devart.Common.Entity
{
	#region ProjectExpression

	/// <summary>
	/// Node of kind Project: a projection evaluated over the input bound by a VariableReference,
	/// with a DISTINCT marker kept separately.
	/// </summary>
	internal class ProjectExpression : ExpressionNode
	{
		private VariableReference input;
		private ExpressionNode projection;
		/// <summary>
		/// False by default; the constructor does not take it, so only SetDistinct changes it.
		/// </summary>
		private bool distinct;

		#region Constructors
		public ProjectExpression(VariableReference input, ExpressionNode projection) : base(DbExpressionKind.Project)
		{
			this.SetInput(input);
			this.SetProjection(projection);
		}
		#endregion 
		#region Input, Projection, Distinct

		public VariableReference GetInput()
		{
			return this.input;
		}

		public void SetInput(VariableReference value)
		{
			this.input = value;
		}

		public ExpressionNode GetProjection()
		{
			return this.projection;
		}

		public void SetProjection(ExpressionNode value)
		{
			this.projection = value;
		}

		public bool GetDistinct()
		{
			return this.distinct;
		}

		public void SetDistinct(bool value)
		{
			this.distinct = value;
		}
		#endregion

		#region Visitor pattern members

		public override void Accept(VoidExpressionVisitor visitor)
		{
			visitor.Visit(this);
		}

		public override T Accept<T>(ExpressionVisitor<T> visitor)
		{
			return visitor.Visit(this);
		}

		public override ExpressionNode Accept(DbExpressionVisitor2 visitor)
		{
			return visitor.Visit(this);
		}
		#endregion
	}
	#endregion 
	#region QualifiedObjectAction

	/// <summary>
	/// Action of kind QualifiedObject carrying a names list, a flag and a schema-qualified target.
	/// Through IQualifiedName, schema maps to owner, name maps to target and alias maps to alias,
	/// so generic name-handling code fills these fields.
	/// </summary>
	internal class QualifiedObjectAction : BranchAction, IQualifiedName
	{
		private bool flag;
		private List<string> names;
		private string owner;
		private string target;
		private string alias;

		#region .ctor

		protected QualifiedObjectAction() : base(ActionKind.QualifiedObject) { }

		/// <summary>
		/// The constructor is protected, so code outside the class hierarchy creates instances
		/// here. The Obsolete mark flags direct calls and points callers to DbActionFactory.
		/// </summary>
		[Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
		public static QualifiedObjectAction Create()
		{
			return new QualifiedObjectAction();
		}
		#endregion 
		#region DbAction methods

		public override void Accept(ActionVisitor visitor)
		{
			visitor.Visit(this);
		}
		#endregion 
		#region Flag

		public bool GetFlag()
		{
			return this.flag;
		}

		public void SetFlag(bool value)
		{
			this.flag = value;
		}

		#endregion 
		#region Names

		/// <summary>
		/// Returns the stored list itself, which is null until SetNames is called.
		/// </summary>
		public List<string> GetNames()
		{
			return this.names;
		}

		public void SetNames(List<string> value)
		{
			this.names = value;
		}

		#endregion 
		#region Owner

		public string GetOwner()
		{
			return this.owner;
		}

		string IQualifiedName.GetSchema()
		{
			return this.GetOwner();
		}

		public void SetOwner(string value)
		{
			this.owner = value;
		}

		void IQualifiedName.SetSchema(string value)
		{
			this.SetOwner(value);
		}

		#endregion 

		#region Target

		public string GetTarget()
		{
			return this.target;
		}

		string IQualifiedName.GetName()
		{
			return this.GetTarget();
		}

		public void SetTarget(string value)
		{
			this.target = value;
		}

		void IQualifiedName.SetName(string value)
		{
			this.SetTarget(value);
		}

		#endregion 

		#region Alias

		public string GetAlias()
		{
			return this.alias;
		}

		string IQualifiedName.GetAlias()
		{
			return this.GetAlias();
		}

		public void SetAlias(string value)
		{
			this.alias = value;
		}

		void IQualifiedName.SetAlias(string value)
		{
			this.SetAlias(value);
		}

		#endregion 
	}
	#endregion 
}
namespace Devart.Data.Oracle.Entity
{
	#region ContextIndexAction

	/// <summary>
	/// Qualified-object action with two extra settings, a force flag and a CtxIndexSet name. Unlike
	/// its base class it has a public constructor.
	/// </summary>
	internal class ContextIndexAction : Devart.Common.Entity.QualifiedObjectAction
	{
		private bool force;
		private string ctxIndexSet;

		#region .ctor
		public ContextIndexAction()
		{ }
		#endregion 
		#region Properties : Force, CtxIndexSet, HasActiveAdvancedFeatures

		public bool Force
		{
			get
			{
				return this.force;
			}
			set
			{
				this.force = value;
			}
		}
		
		public string CtxIndexSet
		{
			get
			{
				return this.ctxIndexSet;
			}
			set
			{
				this.ctxIndexSet = value;
			}
		}

		/// <summary>
		/// True when Force is set or CtxIndexSet holds text. Example: Force false with CtxIndexSet
		/// null or "" gives false, while Force false with any non-empty name gives true.
		/// </summary>
		public bool HasActiveAdvancedFeatures { get { return this.Force || !string.IsNullOrEmpty(this.CtxIndexSet); } }

		#endregion 
	}
	#endregion 
}

namespace Devart.Common.Entity
{
	#region ObjectNameAction

	/// <summary>
	/// Action of kind ObjectName built on CommentBase, holding schema, name, alias and a separately
	/// stored qualified name. The interface getters are explicit and forward to the public ones,
	/// while the public setters satisfy IQualifiedName's setters implicitly.
	/// </summary>
	internal class ObjectNameAction : CommentBase, IQualifiedName
	{
		private bool flag;
		private string schema;
		private string name;
		private string alias;

		#region .ctor

		protected ObjectNameAction() : base(ActionKind.ObjectName) { }

		/// <summary>
		/// Stored independently of schema and name, and nothing in this class builds one from the
		/// others. Whoever sets the parts must also set this value wherever it is used.
		/// </summary>
		private string qualifiedName;

		/// <summary>The object's full quoted name as the statement writes it.</summary>
		public string GetQualifiedName()
		{
			return this.qualifiedName;
		}

		public void SetQualifiedName(string value)
		{
			this.qualifiedName = value;
		}


		[Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
		public static ObjectNameAction Create()
		{
			return new ObjectNameAction();
		}
		#endregion 
		#region DbAction methods
		public override void Accept(ActionVisitor visitor)
		{
			visitor.Visit(this);
		}
		#endregion 

		public bool GetFlag()
		{
			return this.flag;
		}

		public void SetFlag(bool value)
		{
			this.flag = value;
		}

		#region Schema

		public string GetSchema()
		{
			return this.schema;
		}

		string IQualifiedName.GetSchema()
		{
			return this.GetSchema();
		}

		public void SetSchema(string value)
		{
			this.schema = value;
		}

		#endregion 
		#region Name

		public string GetName()
		{
			return this.name;
		}

		string IQualifiedName.GetName()
		{
			return this.GetName();
		}

		public void SetName(string value)
		{
			this.name = value;
		}

		#endregion 
		#region Alias

		public string GetAlias()
		{
			return this.alias;
		}

		string IQualifiedName.GetAlias()
		{
			return this.GetAlias();
		}

		public void SetAlias(string value)
		{
			this.alias = value;
		}

		#endregion 
	}
	#endregion 
	#region ReferencedObjectAction

	/// <summary>
	/// Action of kind ReferencedObject. Through IQualifiedName its source is read and written as
	/// the schema and its target as the name.
	/// </summary>
	internal class ReferencedObjectAction : BranchAction, IQualifiedName
	{
		private string source;
		private string target;
		private string alias;

		#region .ctor

		protected ReferencedObjectAction() : base(ActionKind.ReferencedObject) { }

		[Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
		public static ReferencedObjectAction Create()
		{
			return new ReferencedObjectAction();
		}
		#endregion 
		#region DbAction methods

		public override void Accept(ActionVisitor visitor)
		{
			visitor.Visit(this);
		}
		#endregion 
		#region Source

		public string GetSource()
		{
			return this.source;
		}

		string IQualifiedName.GetSchema()
		{
			return this.GetSource();
		}

		public void SetSource(string value)
		{
			this.source = value;
		}

		void IQualifiedName.SetSchema(string value)
		{
			this.SetSource(value);
		}

		#endregion 
		#region Target

		public string GetTarget()
		{
			return this.target;
		}

		string IQualifiedName.GetName()
		{
			return this.GetTarget();
		}

		public void SetTarget(string value)
		{
			this.target = value;
		}

		void IQualifiedName.SetName(string value)
		{
			this.SetTarget(value);
		}

		#endregion 
		#region Alias

		public string GetAlias()
		{
			return this.alias;
		}

		string IQualifiedName.GetAlias()
		{
			return this.GetAlias();
		}

		public void SetAlias(string value)
		{
			this.alias = value;
		}

		#endregion 
	}
	#endregion 
	#region ObjectListAction

	/// <summary>
	/// Action of kind ObjectList: a qualified object plus a column list. Its qualified-name and
	/// table-name strings are stored separately, and no method here derives them from schema or
	/// name.
	/// </summary>
	internal class ObjectListAction : BranchAction, IQualifiedName
	{
		private List<string> columns;
		private string schema;
		private string name;
		private string alias;

		#region .ctor

		protected ObjectListAction() : base(ActionKind.ObjectList) { }

		private string qualifiedName;

		/// <summary>The object's full quoted name as the statement writes it.</summary>
		public string GetQualifiedName()
		{
			return this.qualifiedName;
		}

		public void SetQualifiedName(string value)
		{
			this.qualifiedName = value;
		}

		private string tableName;

		public string GetTableName()
		{
			return this.tableName;
		}

		public void SetTableName(string value)
		{
			this.tableName = value;
		}


		[Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
		public static ObjectListAction Create()
		{
			return new ObjectListAction();
		}
		#endregion 
		#region DbAction methods

		public override void Accept(ActionVisitor visitor)
		{
			visitor.Visit(this);
		}

		#endregion
		#region Columns

		/// <summary>
		/// Returns the stored list itself, which is null until SetColumns is called; changes made
		/// through it affect this action.
		/// </summary>
		public List<string> GetColumns()
		{
			return this.columns;
		}

		public void SetColumns(List<string> value)
		{
			this.columns = value;
		}

		#endregion 
		#region Schema

		public string GetSchema()
		{
			return this.schema;
		}

		string IQualifiedName.GetSchema()
		{
			return this.GetSchema();
		}

		public void SetSchema(string value)
		{
			this.schema = value;
		}

		#endregion 
		#region Name

		public string GetName()
		{
			return this.name;
		}

		string IQualifiedName.GetName()
		{
			return this.GetName();
		}

		public void SetName(string value)
		{
			this.name = value;
		}

		#endregion 
		#region Alias

		public string GetAlias()
		{
			return this.alias;
		}

		string IQualifiedName.GetAlias()
		{
			return this.GetAlias();
		}

		public void SetAlias(string value)
		{
			this.alias = value;
		}

		#endregion 
	}
	#endregion 
	#region FlagNameAction

	/// <summary>
	/// Action of kind FlagName holding one name and one flag, which default to null and false.
	/// </summary>
	internal class FlagNameAction : FlagActionBase
	{
		private bool flag;
		private string name;

		#region .ctor
		protected FlagNameAction() : base(ActionKind.FlagName) { }

		[Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
		public static FlagNameAction Create()
		{
			return new FlagNameAction();
		}
		#endregion 
		#region DbAction methods
		public override void Accept(ActionVisitor visitor)
		{
			visitor.Visit(this);
		}
		#endregion 
		#region Flag

		public bool GetFlag()
		{
			return this.flag;
		}

		public void SetFlag(bool value)
		{
			this.flag = value;
		}

		#endregion 
		#region Name

		public string GetName()
		{
			return this.name;
		}

		public void SetName(string value)
		{
			this.name = value;
		}

		#endregion 
	}
	#endregion 
	#region NamedFlagAction

	/// <summary>
	/// Sealed action of kind NamedFlag with a public constructor, so it is created directly rather
	/// than through a Create method.
	/// </summary>
	internal sealed class NamedFlagAction : ColumnAwareAction
	{
		private string name;
		private bool flag;

		#region .ctor

		public NamedFlagAction() : base(ActionKind.NamedFlag) { }
		#endregion 
		#region Name, Flag

		public string GetName()
		{
			return this.name;
		}

		public void SetName(string value)
		{
			this.name = value;
		}

		public bool GetFlag()
		{
			return this.flag;
		}

		public void SetFlag(bool value)
		{
			this.flag = value;
		}
		#endregion
		#region DbAction methods

		public override void Accept(ActionVisitor visitor)
		{
			visitor.Visit(this);
		}
		#endregion 
	}
	#endregion 
	#region KeyColumnsAction

	/// <summary>
	/// Action of kind KeyColumns holding a flat column array and a two-dimensional column matrix.
	/// The two are set separately and are never checked against each other.
	/// </summary>
	internal class KeyColumnsAction : ColumnsActionBase
	{
		private string[] columns;
		private string[,] columnMatrix;

		#region .ctor

		protected KeyColumnsAction() : base(ActionKind.KeyColumns) { }

		[Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
		public static KeyColumnsAction Create()
		{
			return new KeyColumnsAction();
		}
		#endregion 
		#region Columns

		public string[] GetColumns()
		{
			return this.columns;
		}

		/// <summary>
		/// Stores the caller's array by reference, so later writes to that array change this
		/// action.
		/// </summary>
		public void SetColumns(string[] value)
		{
			this.columns = value;
		}

		#endregion 

		#region ColumnMatrix

		public string[,] GetColumnMatrix()
		{
			return this.columnMatrix;
		}

		public void SetColumnMatrix(string[,] value)
		{
			this.columnMatrix = value;
		}

		#endregion 
		#region DbAction methods

		public override void Accept(ActionVisitor visitor)
		{
			visitor.Visit(this);
		}
		#endregion 
	}
	#endregion 
	#region IndexColumnsAction

	/// <summary>
	/// Same shape as KeyColumnsAction but of kind IndexColumns, with a second array and matrix for
	/// descending columns. Nothing here links the descending set to the main set, so callers decide
	/// how the two relate.
	/// </summary>
	internal class IndexColumnsAction : ColumnsActionBase
	{
		private string[] columns;
		private string[,] columnMatrix;
		private string[] descendingColumns;
		private string[,] descendingMatrix;

		#region .ctor

		protected IndexColumnsAction() : base(ActionKind.IndexColumns) { }

		[Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
		public static IndexColumnsAction Create()
		{
			return new IndexColumnsAction();
		}
		#endregion 
		#region Columns

		public string[] GetColumns()
		{
			return this.columns;
		}

		public void SetColumns(string[] value)
		{
			this.columns = value;
		}

		#endregion 

		#region ColumnMatrix

		public string[,] GetColumnMatrix()
		{
			return this.columnMatrix;
		}

		public void SetColumnMatrix(string[,] value)
		{
			this.columnMatrix = value;
		}

		#endregion 

		#region DescendingColumns

		public string[] GetDescendingColumns()
		{
			return this.descendingColumns;
		}

		public void SetDescendingColumns(string[] value)
		{
			this.descendingColumns = value;
		}

		#endregion 

		#region DescendingMatrix

		public string[,] GetDescendingMatrix()
		{
			return this.descendingMatrix;
		}

		public void SetDescendingMatrix(string[,] value)
		{
			this.descendingMatrix = value;
		}

		#endregion 
		#region DbAction methods
		public override void Accept(ActionVisitor visitor)
		{
			visitor.Visit(this);
		}
		#endregion 
	}
	#endregion 
	#region GroupedColumnsAction

	/// <summary>
	/// Same shape as KeyColumnsAction but under the GroupedColumns kind, with the column array and
	/// matrix stored independently.
	/// </summary>
	internal class GroupedColumnsAction : ColumnsActionBase
	{
		private string[] columns;
		private string[,] columnMatrix;

		#region .ctor

		protected GroupedColumnsAction() : base(ActionKind.GroupedColumns) { }

		[Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
		public static GroupedColumnsAction Create()
		{
			return new GroupedColumnsAction();
		}
		#endregion 
		#region Columns

		public string[] GetColumns()
		{
			return this.columns;
		}

		public void SetColumns(string[] value)
		{
			this.columns = value;
		}

		#endregion 

		#region ColumnMatrix

		public string[,] GetColumnMatrix()
		{
			return this.columnMatrix;
		}

		public void SetColumnMatrix(string[,] value)
		{
			this.columnMatrix = value;
		}

		#endregion 
		#region DbAction methods

		public override void Accept(ActionVisitor visitor)
		{
			visitor.Visit(this);
		}
		#endregion 
	}
	#endregion
}
