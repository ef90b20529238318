using System;
using System.Collections;
using System.Drawing;
using VelneNo.Common;

namespace VelneNo.Syntax.Parsers
{
	/// <summary>
	/// Completion lookups over the parsed syntax tree, shared by the C# and VB parsers: names are
	/// found in the enclosing declarations, typed nodes are resolved through their "Type" token and
	/// named values, imports and registered names are kept here for ITypeRegistry.
	/// </summary>
	internal class ParserBase : SyntaxParser
	{
		private Hashtable nameIndex = new Hashtable();
		private ArrayList imports = new ArrayList();

		public ParserBase(bool caseSensitive, ISyntaxView context) : base(caseSensitive, context)
		{
		}

		/// <summary>Stands for System.Boolean when true and false are listed like enum members.</summary>
		internal class BooleanMarker
		{
			public static readonly bool True = true;
			public static readonly bool False = false;
		}

		#region " tree "
		public static bool IsTypedNode(ISyntaxToken node)
		{
			return node != null && node.FindToken("Type") != null;
		}

		public static bool IsMemberAccessNode(ISyntaxToken node)
		{
			return node != null && node.GetText() != null && node.GetText().IndexOf('.') > 0;
		}

		/// <summary>The nearest ancestor that carries a type, e.g. the class around a member.</summary>
		public static ISyntaxToken GetEnclosingTypeNode(ISyntaxToken node)
		{
			for (ISyntaxToken p = node != null ? node.GetParent() : null; p != null; p = p.GetParent())
				if (IsTypedNode(p))
					return p;
			return null;
		}

		protected string GetNodeTypeName(ISyntaxToken node)
		{
			ISyntaxPair type = node.FindToken("Type");
			return type != null && type.Value is string ? (string)type.Value : String.Empty;
		}

		protected string Key(string name)
		{
			return this.GetStrict() ? name : name.ToLower();
		}

		protected bool NameMatches(string text, string prefix)
		{
			return text != null && (prefix == null || text.StartsWith(prefix, this.GetStrict() ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>Looks a name up in the scope and then in each enclosing scope.</summary>
		protected ISyntaxToken FindDeclaration(ISyntaxToken scope, string name)
		{
			for (ISyntaxToken node = scope != null ? scope : this.GetContext().Root(); node != null; node = node.GetParent())
				foreach (ISyntaxToken child in node.GetChildArray() ?? new ISyntaxToken[0])
					if (child.GetText() != null && String.Compare(child.GetText(), name, !this.GetStrict()) == 0)
						return child;
			return null;
		}

		protected virtual bool IsSkippable(ISyntaxToken node)
		{
			return node.GetText() == null || node.GetText() == String.Empty;
		}

		protected virtual bool ShouldSkipNode(ISyntaxToken node)
		{
			return this.IsSkippable(node);
		}

		protected virtual bool ShouldVisitChildren(ISyntaxToken node)
		{
			return node.HasChildren();
		}

		protected virtual ISyntaxToken ResolveRoot(ISyntaxView context, ISyntaxToken node)
		{
			return node;
		}

		protected virtual ISyntaxToken ResolveSubstitute(ISyntaxView context, ISyntaxToken node)
		{
			return this.ResolveRoot(context, node);
		}

		protected virtual bool MatchesLanguage(string language)
		{
			return String.Compare(language, "csharp", true) == 0;
		}

		/// <summary>Adds one declaration whose name starts with the typed prefix.</summary>
		protected virtual void VisitNode(INodeList list, ISyntaxToken node, string name, ParseFlags flags)
		{
			if (this.NameMatches(node.GetText(), name) && this.TryRegisterNode(list, node.GetText(), node.GetDepth(), false))
			{
				INode item = this.CreateNode(list, node.GetText(), node.GetDepth(), false);
				if (IsTypedNode(node))
					item.SetTooltip(this.GetNodeTypeName(node));
			}
		}

		protected virtual void VisitMembers(INodeList list, ISyntaxToken node, string name, ParseFlags flags)
		{
			if (!this.ShouldVisitChildren(node))
				return;
			foreach (ISyntaxToken child in node.GetChildList())
				if (!this.ShouldSkipNode(child))
					this.VisitNode(list, child, name, flags);
		}
		#endregion

		#region " completion "
		protected override void AppendNodes(ISyntaxToken token, Point position, INodeList list, IList subjects, object data, string text, ParseFlags flags, ref int index)
		{
			foreach (object ns in this.GetImports(token, false))
				subjects.Add(ns);
			object value = data != null ? data : this.ResolveNodeValue(text, token, position, index);
			if (value != null && this.HasEnumMarker() && this.ResolveEnumType(value) != null)
				value = this.ResolveEnumType(value);
			this.AddNodeMembers(token, position, list, subjects, value, value != null ? String.Empty : text, flags, ref index);
			// Other views' trees are searched too, each from its own root.
			foreach (ISyntaxView view in this.GetObservers())
				if (value == null)
					this.VisitMembers(list, this.ResolveSubstitute(view, this.GetContext().Root()), text, flags);
		}

		protected virtual void AddNodeMembers(ISyntaxToken focus, Point vp, INodeList context, IList subjects, object variable, string name, ParseFlags scope, ref int index)
		{
			this.AddNodeMembersCore(focus, vp, context, subjects, variable, name, scope, ref index);
		}

		protected void AddNodeMembersCore(ISyntaxToken focus, Point vp, INodeList context, IList subjects, object variable, string name, ParseFlags scope, ref int index)
		{
			if (variable is ISyntaxToken)
			{
				this.VisitMembers(context, (ISyntaxToken)variable, name, scope);
			}
			else if (variable == null)
			{
				for (ISyntaxToken node = focus; node != null; node = node.GetParent())
					this.VisitMembers(context, node, name, scope);
				this.AddNamespaceEntries(context, subjects);
				this.AddImportedTypes(context, subjects);
			}
			else if (variable is NamespaceReference)
			{
				this.AddNamespaceTypes(context, (NamespaceReference)variable, focus);
			}
		}

		/// <summary>The document's own top-level declarations.</summary>
		protected virtual void AddImportedTypes(INodeList context, IList list)
		{
			if (this.GetContext() != null && this.GetContext().Root() != null)
				this.VisitMembers(context, this.GetContext().Root(), String.Empty, ParseFlags.Static);
		}

		protected virtual void AddNamespaceTypes(INodeList context, NamespaceReference subject, ISyntaxToken focus)
		{
			this.AddNamespaceTypesCore(context, subject, focus);
		}

		/// <summary>Namespaces one level below the given one.</summary>
		protected void AddNamespaceTypesCore(INodeList context, NamespaceReference subject, ISyntaxToken focus)
		{
			string prefix = subject.Value() + ".";
			foreach (string ns in this.GetImportedNamespaces())
				if (this.NameMatches(ns, prefix))
				{
					string name = ns.Substring(prefix.Length).Split('.')[0];
					if (this.TryRegisterNode(context, name, 0, false))
						this.CreateNode(context, name, 0, false);
				}
		}

		protected virtual void AddNamespaceEntries(INodeList context, IList subjects)
		{
			this.AddNamespaceEntriesCore(context, subjects);
		}

		/// <summary>The first part of every namespace known.</summary>
		protected void AddNamespaceEntriesCore(INodeList context, IList subjects)
		{
			foreach (string ns in this.GetImportedNamespaces())
			{
				string name = ns.Split('.')[0];
				if (name != String.Empty && this.TryRegisterNode(context, name, 0, false))
					this.CreateNode(context, name, 0, false);
			}
		}

		public override void OnNodeParsed(INodeList list, object data, string text, ParseFlags flags)
		{
			this.AddObjectMembers(list, data, text, flags);
		}

		public virtual void AddObjectMembers(INodeList focus, object data, string prefix, ParseFlags flags)
		{
			this.AddObjectMembersCore(focus, data, prefix, flags);
		}

		protected void AddObjectMembersCore(INodeList focus, object data, string prefix, ParseFlags flags)
		{
			if (data is ISyntaxToken)
				this.VisitMembers(focus, (ISyntaxToken)data, prefix, flags);
		}

		public override string GetMemberDescription(INodeList context, ISyntaxToken data, object item, string prefix, bool param)
		{
			return this.GetMemberDescriptionCore(context, data, item, prefix, param);
		}

		protected string GetMemberDescriptionCore(INodeList context, ISyntaxToken data, object item, string prefix, bool param)
		{
			string str = base.GetMemberDescription(context, data, item, prefix, param);
			if ((str == null || str == String.Empty) && item is ISyntaxToken)
				str = (this.GetNodeTypeName((ISyntaxToken)item) + " " + ((ISyntaxToken)item).GetText()).Trim();
			return str;
		}
		#endregion

		#region " resolving "
		/// <summary>Resolves a dotted expression part by part: first in scope, then as members.</summary>
		protected override object ResolveNodeValue(string text, ISyntaxToken token, Point position, int index)
		{
			if (text == null || text == String.Empty)
				return null;
			IList subjects = this.GetImports(token, true);
			object value = null;
			ParseFlags flags = ParseFlags.a;
			foreach (string item in text.Split('.'))
			{
				// "name[...]" stands for the element (the default member) of what name resolves to.
				int bracket = item.IndexOf('[');
				string part = bracket > 0 ? item.Substring(0, bracket) : item;
				if (value == null)
				{
					value = this.ResolveNodeMember(token, position, part, out flags);
					if (value == null)
						value = this.ResolveWithImports(token, subjects, position, part, flags, index);
				}
				else
				{
					value = this.ResolveWithImports(value, subjects, position, part, flags, index);
				}
				if (value != null && bracket > 0)
					value = this.ResolveDefaultMember(value);
				if (value == null)
					return null;
			}
			return value;
		}

		/// <summary>What the expression before the caret stands for, as ResolveMemberAt asks it.</summary>
		public override object ResolveSymbol(string text, ISyntaxToken token, ref string pattern, ref Point start, ref Point end, out ParseFlags flags)
		{
			object value = this.ResolveNodeValue(text, token, start, 0);
			flags = value == null ? ParseFlags.a : value is Type ? ParseFlags.Static : ParseFlags.Instance;
			return value;
		}

		protected object ResolveMember(ISyntaxToken node, Point position, object value, string name, out ParseFlags flags)
		{
			if (value == null)
			{
				flags = ParseFlags.Static;
				return this.ResolveNamedObject(node, name);
			}
			return this.ResolveMemberKind(node, position, value, name, out flags);
		}

		protected virtual object ResolveNodeMember(ISyntaxToken data, Point virtualPoint, string name, out ParseFlags scope)
		{
			return this.ResolveNodeMemberCore(data, virtualPoint, name, out scope);
		}

		protected object ResolveNodeMemberCore(ISyntaxToken data, Point virtualPoint, string name, out ParseFlags scope)
		{
			ISyntaxToken decl = this.FindDeclaration(data, name);
			scope = decl != null ? ParseFlags.Instance : ParseFlags.a;
			if (decl != null && IsTypedNode(decl))
			{
				object type = this.ResolveMember(decl, decl.GetLocation(), null, this.GetNodeTypeName(decl), out scope);
				scope = ParseFlags.Instance;
				if (type != null)
					return type;
			}
			return decl;
		}

		protected virtual object ResolveWithImports(object subject, IList subjects, Point virtualPoint, string name, ParseFlags scope, int index)
		{
			return this.ResolveWithImportsCore(subject, subjects, virtualPoint, name, scope, index);
		}

		protected object ResolveWithImportsCore(object subject, IList subjects, Point virtualPoint, string name, ParseFlags scope, int index)
		{
			if (subject is NamespaceReference)
				return this.ResolveNamedObject(null, ((NamespaceReference)subject).Value() + "." + name);
			if (subject is ISyntaxToken && IsTypedNode((ISyntaxToken)subject))
				return ((ISyntaxToken)subject).FindChildByText(name);
			return null;
		}

		public override object ResolveMemberKind(ISyntaxToken editor, Point virtualPoint, object value, string name, out ParseFlags flags)
		{
			return this.ResolveMemberKindCore(editor, virtualPoint, value, name, out flags);
		}

		protected object ResolveMemberKindCore(ISyntaxToken editor, Point virtualPoint, object value, string name, out ParseFlags flags)
		{
			object obj = base.ResolveMemberKind(editor, virtualPoint, value, name, out flags);
			if (obj == null && value is ISyntaxToken)
			{
				obj = ((ISyntaxToken)value).FindChildByText(name);
				if (obj != null)
					flags = ParseFlags.Instance;
			}
			return obj;
		}

		protected virtual object ResolveDefaultMember(object data)
		{
			return this.ResolveDefaultMemberCore(data);
		}

		/// <summary>A type name given as text stands for that type.</summary>
		protected object ResolveDefaultMemberCore(object data)
		{
			return data is string ? this.LookupName((string)data) : null;
		}

		protected virtual object ResolveMemberAt(string symbol, Point virtualPoint, ISyntaxToken editor, string member, int index)
		{
			return this.ResolveMemberAtCore(symbol, virtualPoint, editor, member, index);
		}

		protected object ResolveMemberAtCore(string symbol, Point virtualPoint, ISyntaxToken editor, string member, int index)
		{
			ISyntaxToken node = this.ResolveNodeValue(symbol, editor, virtualPoint, index) as ISyntaxToken;
			return node != null ? node.FindChildByText(member) : null;
		}

		protected virtual object GetParameterTypeAt(object variable, int index)
		{
			return this.GetParameterTypeAtCore(variable, index);
		}

		/// <summary>The type of a declared method's parameter, its index-th child.</summary>
		protected object GetParameterTypeAtCore(object variable, int index)
		{
			ISyntaxToken node = variable as ISyntaxToken;
			if (node == null || index < 0 || index >= node.ChildCount())
				return null;
			ISyntaxToken param = node.GetChildArray()[index];
			return IsTypedNode(param) ? this.LookupName(this.GetNodeTypeName(param)) : null;
		}

		protected virtual object ResolveNamedObject(ISyntaxToken data, string word)
		{
			object value = this.FindDeclaration(data, word);
			return value != null ? value : this.LookupName(word);
		}

		public virtual object LookupName(string name)
		{
			return name == null ? null : this.nameIndex[this.Key(name)];
		}

		protected virtual bool HasEnumMarker()
		{
			return this.nameIndex.Contains("__enum");
		}

		/// <summary>A declaration marked as an enum lists its members.</summary>
		protected virtual object ResolveEnumType(object data)
		{
			ISyntaxToken node = data as ISyntaxToken;
			return node != null && String.Compare(this.GetNodeTypeName(node), "enum", true) == 0 ? node : null;
		}
		#endregion

		#region " imports and named values (ITypeRegistry) "
		public IList ImportedNamespaces()
		{
			return this.imports;
		}

		protected virtual IList GetImportedNamespaces()
		{
			return this.ImportedNamespaces();
		}

		/// <summary>The imports as references: the document's own, or with all=true every one known.</summary>
		protected IList GetImports(ISyntaxToken node, bool all)
		{
			ArrayList list = new ArrayList();
			foreach (string ns in all ? this.GetImportedNamespaces() : this.ImportedNamespaces())
				list.Add(new ResolvedName(ns, false));
			return list;
		}

		protected int IndexOfNamespace(IList subjects, string ns)
		{
			for (int i = 0; i < subjects.Count; i++)
				if (subjects[i] is NamespaceReference && String.Compare(((NamespaceReference)subjects[i]).Value(), ns, !this.GetStrict()) == 0)
					return i;
			return -1;
		}

		public void SetValue(string name, object value)
		{
			this.nameIndex[this.Key(name)] = value;
		}

		public void RemoveValue(string name)
		{
			this.nameIndex.Remove(this.Key(name));
		}

		public bool ContainsKey(string name)
		{
			return this.nameIndex.Contains(this.Key(name));
		}

		public bool ContainsValue(string name)
		{
			return this.nameIndex.ContainsValue(name);
		}

		/// <summary>Asks the views to parse again, so the tree the lookups read is current.</summary>
		public void Refresh()
		{
			this.GetContext().Refresh();
			foreach (ISyntaxView view in this.GetObservers())
				view.Refresh();
		}

		public void Flush()
		{
			this.nameIndex.Clear();
			this.imports.Clear();
		}

		public Hashtable NameIndex
		{
			get { return this.nameIndex; }
		}

		public IList TypeList
		{
			get { return this.imports; }
		}
		#endregion
	}
}
