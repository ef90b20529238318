/*
 * Holds SQL formatting switches and a family of schema action objects built through an overridable
 * factory. SqlFormatSettings keeps four flags plus a comma string and twelve operator strings, and
 * one flag decides the spacing of all thirteen strings, so they are rewritten together whenever
 * that flag changes. DbActionFactory has one virtual method per action that returns a new object
 * on each call, and OracleActionFactory is a single shared instance that swaps in
 * OracleScriptOptions and ContextIndexAction for two of those methods. Each action class passes
 * its ActionKind to its base constructor and overrides Accept, so a visitor receives it under its
 * own static type.
 */
using Devart.Common.Entity;
using Devart.Data.Oracle.Entity;
using System;
using System.Data;
using System.Data.Common;

namespace Devart.Common.Entity
{
	/// <summary>
	/// Formatting switches: ShowDetails, SpacedOperators, IncludeHeader and IncludeFooter are
	/// flags, and the comma and operator strings are derived from SpacedOperators rather than set
	/// one by one.
	/// </summary>
	class SqlFormatSettings
	{
		/// <summary>
		/// Only SetSpacedOperators writes this flag, and it rewrites all thirteen strings below in
		/// the same call, so the flag and the strings stay in step.
		/// </summary>
		private bool _spacedOperators;
		private bool _showDetails;
		private bool _includeHeader;
		private bool _includeFooter;
		/// <summary>
		/// The setters for these strings are private, so no single operator can be changed on its
		/// own; the only way to change them is the public SetSpacedOperators switch.
		/// </summary>
		private string _comma;
		private string _binaryOperatorEquals;
		private string _binaryOperatorNotEquals;
		private string _binaryOperatorGreater;
		private string _binaryOperatorGreaterOrEqual;
		private string _binaryOperatorLess;
		private string _binaryOperatorLessOrEqual;
		private string _binaryOperatorPlus;
		private string _binaryOperatorMinus;
		private string _binaryOperatorMul;
		private string _binaryOperatorDiv;
		private string _binaryOperatorConcat;
		private string _binaryOperatorAssigning;
		/// <summary>
		/// Calling EnableAll here means a new instance starts with every flag true and the spaced
		/// strings in place. Without this call the strings would be null until SetSpacedOperators
		/// ran.
		/// </summary>
		public SqlFormatSettings() { 
			this.EnableAll();
		}
		public bool GetShowDetails() {
			return this._showDetails;
		}
		public void SetShowDetails(bool value) {
			this._showDetails = value;
		}
		public bool GetSpacedOperators() {
			return this._spacedOperators;
		}
		/// <summary>
		/// When value is true, each operator gets one space on either side and the comma gets only
		/// a trailing space. For example, true gives " = " and ", ", so joining a and b with the
		/// comma yields "a, b"; false gives "=" and ",", yielding "a,b".
		/// </summary>
		public void SetSpacedOperators(bool value) {
			this._spacedOperators = value;
			this.SetCommaSeparator(value ? ", " : ",");
			this.SetEqualsOperator(value ? " = " : "=");
			this.SetNotEqualsOperator(value ? " <> " : "<>");
			this.SetGreaterThanOperator(value ? " > " : ">");
			this.SetGreaterOrEqualOperator(value ? " >= " : ">=");
			this.SetLessThanOperator(value ? " < " : "<");
			this.SetLessOrEqualOperator(value ? " <= " : "<=");
			this.SetAddOperator(value ? " + " : "+");
			this.SetSubtractOperator(value ? " - " : "-");
			this.SetMultiplyOperator(value ? " * " : "*");
			this.SetDivideOperator(value ? " / " : "/");
			this.SetConcatOperator(value ? " || " : "||");
			this.SetAssignOperator(value ? " := " : ":=");
		}
		public bool GetIncludeHeader() {
			return this._includeHeader;
		}
		public void SetIncludeHeader(bool value) {
			this._includeHeader = value;
		}
		public bool GetIncludeFooter() {
			return this._includeFooter;
		}
		public void SetIncludeFooter(bool value) {
			this._includeFooter = value;
		}
		/// <summary>
		/// This is true only when both ShowDetails and IncludeHeader are set. For example,
		/// ShowDetails true with IncludeHeader false gives false, whatever IncludeFooter holds.
		/// </summary>
		internal bool HasHeaderAndFooter() {
			return this.GetShowDetails() && this.GetIncludeHeader();
		}
		/// <summary>
		/// The getters are internal while the matching setters are private, so code in this
		/// assembly can read the strings but can change them only through SetSpacedOperators.
		/// </summary>
		internal string GetCommaSeparator() {
			return this._comma;
		}
		private void SetCommaSeparator(string value) {
			this._comma = value;
		}
		internal string GetEqualsOperator() {
			return this._binaryOperatorEquals;
		}
		private void SetEqualsOperator(string value) {
			this._binaryOperatorEquals = value;
		}
		internal string GetNotEqualsOperator() {
			return this._binaryOperatorNotEquals;
		}
		private void SetNotEqualsOperator(string value) {
			this._binaryOperatorNotEquals = value;
		}
		internal string GetGreaterThanOperator() {
			return this._binaryOperatorGreater;
		}
		private void SetGreaterThanOperator(string value) {
			this._binaryOperatorGreater = value;
		}
		internal string GetGreaterOrEqualOperator() {
			return this._binaryOperatorGreaterOrEqual;
		}
		private void SetGreaterOrEqualOperator(string value) {
			this._binaryOperatorGreaterOrEqual = value;
		}
		internal string GetLessThanOperator() {
			return this._binaryOperatorLess;
		}
		private void SetLessThanOperator(string value) {
			this._binaryOperatorLess = value;
		}
		internal string GetLessOrEqualOperator() {
			return this._binaryOperatorLessOrEqual;
		}
		private void SetLessOrEqualOperator(string value) {
			this._binaryOperatorLessOrEqual = value;
		}
		internal string GetAddOperator() {
			return this._binaryOperatorPlus;
		}
		private void SetAddOperator(string value) {
			this._binaryOperatorPlus = value;
		}
		internal string GetSubtractOperator() {
			return this._binaryOperatorMinus;
		}
		private void SetSubtractOperator(string value) {
			this._binaryOperatorMinus = value;
		}
		internal string GetMultiplyOperator() {
			return this._binaryOperatorMul;
		}
		private void SetMultiplyOperator(string value) {
			this._binaryOperatorMul = value;
		}
		internal string GetDivideOperator() {
			return this._binaryOperatorDiv;
		}
		private void SetDivideOperator(string value) {
			this._binaryOperatorDiv = value;
		}
		internal string GetConcatOperator() {
			return this._binaryOperatorConcat;
		}
		private void SetConcatOperator(string value) {
			this._binaryOperatorConcat = value;
		}
		internal string GetAssignOperator() {
			return this._binaryOperatorAssigning;
		}
		private void SetAssignOperator(string value) {
			this._binaryOperatorAssigning = value;
		}
		/// <summary>
		/// Turns on all four flags and the spaced operator forms in a single call.
		/// </summary>
		public void EnableAll()
		{
			this.SetAll(true);
		}
		/// <summary>
		/// Turns off all four flags and leaves the compact forms, such as ":=" and "||".
		/// </summary>
		public void DisableAll()
		{
			this.SetAll(false);
		}
		/// <summary>
		/// Sets the four flags in one pass. The SetSpacedOperators call is also what resets every
		/// operator string, so EnableAll and DisableAll always leave the strings matching the
		/// spacing flag.
		/// </summary>
		private void SetAll(bool value)
		{
			this.SetShowDetails(value);
			this.SetSpacedOperators(value);
			this.SetIncludeHeader(value);
			this.SetIncludeFooter(value);
		}
	}
}
namespace Devart.Data.Oracle.Entity
{
	/// <summary>
	/// The private constructor and the static Instance field make this the only Oracle factory
	/// object. It overrides just two factory methods, and every other action comes from
	/// DbActionFactory unchanged.
	/// </summary>
	class OracleActionFactory : Devart.Common.Entity.DbActionFactory
	{
		private OracleActionFactory()
		{
		}
		/// <summary>
		/// Returns an OracleScriptOptions typed as ScriptAction, so a caller that needs its five
		/// option flags has to cast the result.
		/// </summary>
		public override Devart.Common.Entity.ScriptAction CreateScriptAction()
		{
			return new OracleScriptOptions();
		}
		public override Devart.Common.Entity.QualifiedObjectAction CreateOptionsAction()
		{
			// Returns a ContextIndexAction where the base factory would call
			// QualifiedObjectAction.Create.
			return new ContextIndexAction();
		}
		/// <summary>
		/// The static initializer creates this before the type is first used. Because the field is
		/// internal, only this assembly can reach the factory.
		/// </summary>
		internal static OracleActionFactory Instance = new OracleActionFactory();
	}
}
namespace Devart.Common.Entity
{
    /// <summary>
    /// The class is abstract with a protected constructor, so it is used only through a subclass.
    /// Each virtual method returns a new object on every call, and a subclass overrides only the
    /// methods whose product it changes.
    /// </summary>
    abstract class DbActionFactory
    {
        /// <summary>
        /// This is the shared text for the Obsolete attributes on each action's static Create, so a
        /// direct call to Create raises a compiler warning that points the caller to the factory.
        /// </summary>
        internal const string DirectConstructionMessage = @"Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.";
        protected DbActionFactory() { }
        public virtual SchemaAction CreateSchemaAction() { return SchemaAction.Create(); }
        public virtual ScriptAction CreateScriptAction() { return ScriptAction.Create(); }
        public virtual RefreshAction CreateRefreshAction() { return RefreshAction.Create(); }
        public virtual NamedAction CreateNamedAction() { return NamedAction.Create(); }
        public virtual TableAction CreateTableAction() { return TableAction.Create(); }
        public virtual ObjectNameAction CreateDropTableAction() { return ObjectNameAction.Create(); }
        public virtual DropAction CreateDropAction() { return DropAction.Create(); }
        public virtual LabelAction CreateLabelAction() { return LabelAction.Create(); }
        public virtual PrimaryKeyAction CreatePrimaryKeyAction() { return PrimaryKeyAction.Create(); }
        public virtual ReferencedObjectAction CreateBranchAction() { return ReferencedObjectAction.Create(); }
        public virtual ForeignKeyAction CreateForeignKeyAction() { return ForeignKeyAction.Create(); }
        public virtual ObjectListAction CreateAlterAction() { return ObjectListAction.Create(); }
        public virtual IndexAction CreateIndexAction() { return IndexAction.Create(); }
        public virtual QualifiedObjectAction CreateOptionsAction() { return QualifiedObjectAction.Create(); }
        public virtual ScopeAction CreateScopeAction() { return ScopeAction.Create(); }
        public virtual FlagNameAction CreateColumnAction() { return FlagNameAction.Create(); }
        public virtual CommentAction CreateCommentAction() { return CommentAction.Create(); }
        public virtual ColumnAction CreateConstraintAction() { return ColumnAction.Create(); }
        public virtual ConstraintAction CreateUniqueAction() { return ConstraintAction.Create(); }
        public virtual SequenceAction CreateCheckAction() { return SequenceAction.Create(); }
        public virtual FlagAction CreateFlagAction() { return FlagAction.Create(); }
        public virtual TriggerAction CreateTriggerAction() { return TriggerAction.Create(); }
        public virtual GrantAction CreateGrantAction() { return GrantAction.Create(); }
        /// <summary>
        /// These two products are built with new rather than through a static Create.
        /// </summary>
        public virtual NamedFlagAction CreateRenameAction() { return new NamedFlagAction(); }
        public virtual CommentStatement CreateProcedureAction() { return new CommentStatement(); }
        public virtual KeyColumnsAction CreateAnalyzeAction() { return KeyColumnsAction.Create(); }
        public virtual IndexColumnsAction CreateSequenceAction() { return IndexColumnsAction.Create(); }
        public virtual GroupedColumnsAction CreateViewAction() { return GroupedColumnsAction.Create(); }
    }
	/// <summary>
	/// Carries an ActionDefinition that stays null until SetDefinition is called.
	/// </summary>
	class ScriptAction : ActionBase
	{
		private ActionDefinition _definition;
		/// <summary>
		/// Protected, so only subclasses and the static Create can build one; OracleScriptOptions
		/// goes through here and inherits the Script kind.
		/// </summary>
		protected ScriptAction() : base(ActionKind.Script) {}
		[Obsolete(DbActionFactory.DirectConstructionMessage)]
		public static ScriptAction Create() { return new ScriptAction(); }
		/// <summary>
		/// Inside this method, this is typed as ScriptAction, so overload resolution picks Visit
		/// for this class at compile time. A subclass that does not override Accept, such as
		/// OracleScriptOptions, reaches the visitor as a ScriptAction.
		/// </summary>
		public override void Accept(ActionVisitor avisitor)
		{
			avisitor.Visit(this);
		}
		public ActionDefinition GetDefinition()
		{
			return this._definition;
		}
		public void SetDefinition(ActionDefinition value)
		{
			this._definition = value;
		}
	}
}
namespace Devart.Data.Oracle.Entity
{
	/// <summary>
	/// Five independent flags that are all false until set. The public constructor allows creation
	/// without the factory, and the ActionKind and Accept both come from ScriptAction.
	/// </summary>
	class OracleScriptOptions : Devart.Common.Entity.ScriptAction
	{
		private bool _firstOption;
		private bool _secondOption;
		private bool _thirdOption;
		private bool _fourthOption;
		private bool _fifthOption;
		public OracleScriptOptions() { }
		public bool Create()
		{
			return this._firstOption;
		}
		public void SetFirstOption(bool value)
		{
			this._firstOption = value;
		}
		public bool GetSecondOption()
		{
			return this._secondOption;
		}
		public void SetSecondOption(bool value)
		{
			this._secondOption = value;
		}
		public bool GetThirdOption()
		{
			return this._thirdOption;
		}
		public void SetThirdOption(bool value)
		{
			this._thirdOption = value;
		}
		public bool GetFourthOption()
		{
			return this._fourthOption;
		}
		public void SetFourthOption(bool value)
		{
			this._fourthOption = value;
		}
		public bool GetFifthOption()
		{
			return this._fifthOption;
		}
		public void SetFifthOption(bool value)
		{
			this._fifthOption = value;
		}
	}
}
namespace Devart.Common.Entity
{
	/// <summary>
	/// The ActionKind is fixed by the base call in the protected constructor, so every instance,
	/// whether from Create or a subclass, carries the Schema kind.
	/// </summary>
	class SchemaAction : ActionBase
	{
		protected SchemaAction()
            : base(ActionKind.Schema)
        {
        }
        [Obsolete(DbActionFactory.DirectConstructionMessage)]
        public static SchemaAction Create()
        {
            return new SchemaAction();
        }
		/// <summary>
		/// Each action class repeats this override instead of inheriting it, so that this has the
		/// declaring class's static type when Visit is chosen.
		/// </summary>
		public override void Accept(ActionVisitor avisitor)
		{
			avisitor.Visit(this);
		}
	}
	/// <summary>
	/// Same pattern as the other actions, with the Refresh kind passed to BranchAction.
	/// </summary>
	class RefreshAction : BranchAction
	{
		protected RefreshAction()
            : base(ActionKind.Refresh)
        {
        }
        [Obsolete(DbActionFactory.DirectConstructionMessage)]
        public static RefreshAction Create()
        {
            return new RefreshAction();
        }
        public override void Accept(ActionVisitor avisitor)
        {
            avisitor.Visit(this);
        }
	}
	/// <summary>
	/// _phrase is null until SetPhrase is called; the other members follow the common action
	/// pattern.
	/// </summary>
	class NamedAction : NamedActionBase
	{
		private string _phrase;
		protected NamedAction()
            : base(ActionKind.Named)
        {
        }
        [Obsolete(DbActionFactory.DirectConstructionMessage)]
        public static NamedAction Create()
        {
            return new NamedAction();
        }
        public string GetPhrase()
        {
            return this._phrase;
        }
        public void SetPhrase(string value)
        {
            this._phrase = value;
        }
        public override void Accept(ActionVisitor avisitor)
        {
            avisitor.Visit(this);
        }
	}
	/// <summary>
	/// Table holds a SchemaFactory that stays null until a caller assigns it.
	/// </summary>
	class TableAction : ColumnAwareAction
	{
		private SchemaFactory _table;
		protected TableAction()
            : base(ActionKind.Table)
        {
        }
        [Obsolete(DbActionFactory.DirectConstructionMessage)]
        public static TableAction Create()
        {
            return new TableAction();
        }
        public SchemaFactory Table
        {
            get { return this._table; }
            set { this._table = value; }
        }
        public override void Accept(ActionVisitor avisitor)
        {
            avisitor.Visit(this);
        }
	}
	/// <summary>
	/// The only members this adds are the Drop kind and its own Accept; everything else comes from
	/// NamedActionBase.
	/// </summary>
	class DropAction : NamedActionBase
	{
		protected DropAction()
			: base(ActionKind.Drop)
		{
		}
		[Obsolete(DbActionFactory.DirectConstructionMessage)]
		public static DropAction Create()
		{
			return new DropAction();
		}
		public override void Accept(ActionVisitor avisitor)
		{
			avisitor.Visit(this);
		}
	}
	/// <summary>
	/// _label is null until SetLabel is called.
	/// </summary>
	class LabelAction : NamedActionBase
	{
		private string _label;
		protected LabelAction()
			: base(ActionKind.Label)
		{
		}
		[Obsolete(DbActionFactory.DirectConstructionMessage)]
		public static LabelAction Create()
		{
			return new LabelAction();
		}
		public string GetLabel()
		{
			return this._label;
		}
		public void SetLabel(string value)
		{
			this._label = value;
		}
		public override void Accept(ActionVisitor avisitor)
		{
			avisitor.Visit(this);
		}
	}
	/// <summary>
	/// PrimaryKey stays null until assigned; the kind passed to ColumnAwareAction is PrimaryKey.
	/// </summary>
	class PrimaryKeyAction : ColumnAwareAction
	{
		private PrimaryKeyDefinition _primaryKey;
		protected PrimaryKeyAction()
            : base(ActionKind.PrimaryKey)
        {
        }
        [Obsolete(DbActionFactory.DirectConstructionMessage)]
        public static PrimaryKeyAction Create()
        {
            return new PrimaryKeyAction();
        }
        public PrimaryKeyDefinition PrimaryKey
        {
            get { return this._primaryKey; }
            set { this._primaryKey = value; }
        }
        public override void Accept(ActionVisitor avisitor)
        {
            avisitor.Visit(this);
        }
	}
	/// <summary>
	/// ForeignKey stays null until assigned; this has the same shape as PrimaryKeyAction apart from
	/// the kind and the definition type.
	/// </summary>
	class ForeignKeyAction : ColumnAwareAction
	{
		private ForeignKeyDefinition _foreignKey;
		protected ForeignKeyAction()
            : base(ActionKind.ForeignKey)
        {
        }
        [Obsolete(DbActionFactory.DirectConstructionMessage)]
        public static ForeignKeyAction Create()
        {
            return new ForeignKeyAction();
        }
        public ForeignKeyDefinition ForeignKey
        {
            get { return this._foreignKey; }
            set { this._foreignKey = value; }
        }
        public override void Accept(ActionVisitor avisitor)
        {
            avisitor.Visit(this);
        }
	}
	/// <summary>
	/// Index holds a FunctionLoader, which is null until set.
	/// </summary>
	class IndexAction : ColumnAwareAction
	{
		private FunctionLoader _index;
		protected IndexAction()
            : base(ActionKind.Index)
        {
        }
        [Obsolete(DbActionFactory.DirectConstructionMessage)]
        public static IndexAction Create()
        {
            return new IndexAction();
        }
        public FunctionLoader Index
        {
            get { return this._index; }
            set { this._index = value; }
        }
        public override void Accept(ActionVisitor avisitor)
        {
            avisitor.Visit(this);
        }
	}
	/// <summary>
	/// _scope is null until SetScope is called.
	/// </summary>
	class ScopeAction : NamedActionBase
	{
		private string _scope;
		protected ScopeAction()
			: base(ActionKind.Scope)
		{
		}
		[Obsolete(DbActionFactory.DirectConstructionMessage)]
		public static ScopeAction Create()
		{
			return new ScopeAction();
		}
		public string GetScope()
		{
			return this._scope;
		}
		public void SetScope(string value)
		{
			this._scope = value;
		}
		public override void Accept(ActionVisitor avisitor)
		{
			avisitor.Visit(this);
		}
	}
	/// <summary>
	/// Differs from FlagAction only in having no flag and in the kind passed to CommentBase.
	/// </summary>
	class CommentAction : CommentBase
	{
		protected CommentAction() : base(ActionKind.Comment) { }
		[Obsolete(DbActionFactory.DirectConstructionMessage)]
		public static CommentAction Create()
		{
			return new CommentAction();
		}
		public override void Accept(ActionVisitor avisitor)
		{
			avisitor.Visit(this);
		}
	}
	/// <summary>
	/// Differs from ConstraintAction and SequenceAction only in the ActionKind passed to
	/// ExpressionAction and the static type handed to Visit.
	/// </summary>
	class ColumnAction : ExpressionAction
	{
		protected ColumnAction() : base(ActionKind.Column) { }
		[Obsolete(DbActionFactory.DirectConstructionMessage)]
		public static ColumnAction Create()
		{
			return new ColumnAction();
		}
		public override void Accept(ActionVisitor avisitor)
		{
			avisitor.Visit(this);
		}
	}
	class ConstraintAction : ExpressionAction
	{
		protected ConstraintAction() : base(ActionKind.Constraint) { }
		[Obsolete(DbActionFactory.DirectConstructionMessage)]
		public static ConstraintAction Create()
		{
			return new ConstraintAction();
		}
		public override void Accept(ActionVisitor avisitor)
		{
			avisitor.Visit(this);
		}
	}
	class SequenceAction : ExpressionAction
	{
		protected SequenceAction() : base(ActionKind.Sequence) { }
		[Obsolete(DbActionFactory.DirectConstructionMessage)]
		public static SequenceAction Create()
		{
			return new SequenceAction();
		}
		public override void Accept(ActionVisitor avisitor)
		{
			avisitor.Visit(this);
		}
	}
	/// <summary>
	/// _flag defaults to false until SetFlag is called.
	/// </summary>
	class FlagAction : CommentBase
	{
		private bool _flag;
		protected FlagAction() : base(ActionKind.Flag) { }
		[Obsolete(DbActionFactory.DirectConstructionMessage)]
		public static FlagAction Create()
		{
			return new FlagAction();
		}
		public bool GetFlag()
		{
			return this._flag;
		}
		public void SetFlag(bool value)
		{
			this._flag = value;
		}
		public override void Accept(ActionVisitor avisitor)
		{
			avisitor.Visit(this);
		}
	}
}
