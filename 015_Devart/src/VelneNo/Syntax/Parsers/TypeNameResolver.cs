/*
 * Resolves names typed in a code editor to .NET reflection types and members, and fills completion
 * lists with nodes for those members, types and namespaces. Most overrides first call the matching
 * ParserBase "Core" method and fall back to reflection only when it yields nothing. Each instance
 * holds a name-to-Type table, its reverse, a set of excluded types and a list of searched
 * assemblies. The static AssemblyTypeIndex is shared and is updated alongside these, so types and
 * assemblies must be registered before lookups can find them. The nested XmlDocCommentReader loads
 * each assembly's XML documentation file once into a keyed cache, and that cache supplies node
 * descriptions.
 */
using System;
using System.IO;
using System.Collections;
using System.Reflection;
using System.Drawing;
using VelneNo.Common;
using System.Xml;
using System.Text.RegularExpressions;

namespace VelneNo.Syntax.Parsers
{
	/// <summary>
	/// .NET parser.
	/// </summary>
	// **************************************************************************
	internal class TypeNameResolver : ParserBase, ITypeRegistry, ISyntaxEditor
	{
		/// <summary>
		/// Assemblies that LookupName searches through AssemblyTypeIndex.ResolveType and whose
		/// namespaces GetImportedNamespaces adds; RegisterAssembly appends to it.
		/// </summary>
		private ArrayList assemblies;
		/// <summary>
		/// Maps a registered name to its Type. Keys are lowercased when GetStrict() is false, so
		/// every read and removal (GetTypeByName, UnregisterType) must apply the same transform or
		/// the entry will not be found.
		/// </summary>
		private Hashtable types;
		/// <summary>
		/// Reverse map from Type to the name it was registered under, kept in its original case.
		/// FormatCachedTypeName prefers it over reflection names, and AddRegisteredNames enumerates
		/// it to list registered names.
		/// </summary>
		private Hashtable typeNames;
		/// <summary>
		/// Set of types, each stored as both key and value. IsCachedType tests membership, and
		/// AddFilteredMembers uses that test to hide inherited members declared on these types.
		/// </summary>
		private Hashtable excludedTypes;

		#region " Construction/Destruction "
		// **************************************************************************
		/// <summary>
		/// Creates a new parser.
		/// </summary>
		public TypeNameResolver(bool optionsApplyIgnoresCase, ISyntaxView config)
			: base(optionsApplyIgnoresCase, config)
		{
			assemblies = new ArrayList();
			types = new Hashtable();
			typeNames = new Hashtable();
			excludedTypes = new Hashtable();
		}
		#endregion

		// **************************************************************************
		#region " Collection "
		// **************************************************************************
		/// <summary>
		/// Converts lookup flags to binding flags.
		/// </summary>
		/// <param name="flags"></param>
		/// <returns>The binding flags.</returns>
		protected BindingFlags ToBindingFlags(ParseFlags flags)
		{
			// Starts from Default, which is zero, and ORs in one group per ParseFlags bit. For
			// example, Instance|Static in non-strict mode gives Instance|Static|Public|IgnoreCase.
			BindingFlags f = BindingFlags.Default;

			if ((flags & ParseFlags.Instance) != 0)
				f |= BindingFlags.Instance | BindingFlags.Public;
			if ((flags & ParseFlags.Static) != 0)
				f |= BindingFlags.Static | BindingFlags.Public;
			if ((flags & ParseFlags.NonPublic) != 0)
				f |= BindingFlags.Static | BindingFlags.NonPublic;
			// Outside strict mode, IgnoreCase lets GetMember match "tostring" to "ToString".
			if (!this.GetStrict())
				f |= BindingFlags.IgnoreCase;

			return f;
		}
		#endregion

		// **************************************************************************
		#region " Type "
		// **************************************************************************
		protected virtual string FormatTypeName(Type type, bool appendMoniker)
		{
			// The caller's appendMoniker is passed into FormatCachedTypeName's last slot and
			// reaches FormatGenericTypeName as delim, so it only chooses escaped &lt; &gt;
			// brackets. Generic arguments are never listed because the appendMoniker slot here is
			// false.
			return this.FormatCachedTypeName(type, false, true, false, appendMoniker);
		}

		// **************************************************************************
		protected virtual string FormatQualifiedTypeName(Type type, bool showEx, bool appendMoniker)
		{
			// Same as FormatTypeName, except that showEx true forces the short Name instead of
			// FullName.
			return this.FormatCachedTypeName(type, showEx, true, false, appendMoniker);
		}

		// **************************************************************************
		protected virtual bool IsMscorlibType(Type type)
		{
			// Compares the simple assembly name exactly and case-sensitively with "mscorlib"; a
			// null type or assembly gives false.
			if (type != null)
				if (type.Assembly != null)
				{
					AssemblyName n = type.Assembly.GetName();
					return n != null && n.Name == "mscorlib";
				}
			return false;
		}

		// **************************************************************************
		/// <summary>
		/// Gets the type name of a type.
		/// </summary>
		/// <returns>The type name.</returns>
		protected virtual string FormatCachedTypeName(Type type, bool showEx, bool isCaseSensitive, bool appendMoniker, bool appendNamespace)
		{
			// A type registered through RegisterTypeWithImport returns its registered name as is,
			// and all flags are ignored for it.
			object val = this.typeNames[type];
			if (val == null)
			{
				// The short name is chosen when showEx is set, or when isCaseSensitive is set and
				// the type is primitive or from mscorlib. For example, System.String formats as
				// "String", while a type from another assembly keeps its FullName.
				return this.FormatGenericTypeName(type, showEx || isCaseSensitive && (type.IsPrimitive || this.IsMscorlibType(type)), appendMoniker, appendNamespace);
			}
			return (string)val;
		}
		#endregion

		// **************************************************************************
		#region " MemberInfo "
		// **************************************************************************
		/// <summary>
		/// Gets the type of a member.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		protected virtual Type GetMemberType(System.Reflection.MemberInfo value)
		{
			// Returns the value type of each member kind, and a Type returns itself.
			// ConstructorInfo derives from MethodBase but not MethodInfo, so constructors fall
			// through to null.
			if (value is PropertyInfo)
				return ((PropertyInfo)(value)).PropertyType;
			else if (value is EventInfo)
				return ((EventInfo)(value)).EventHandlerType;
			else if (value is MethodInfo)
				return ((MethodInfo)(value)).ReturnType;
			else if (value is FieldInfo)
				return ((FieldInfo)(value)).FieldType;
			else if (value is Type)
				return (Type)value;
			return null;
		}

		// **************************************************************************
		/// <summary>
		/// Gets the data type of a member.
		/// </summary>
		/// <returns>The data type of the member.</returns>
		protected virtual string FormatMemberType(MemberInfo member, bool appendMoniker)
		{
			// Members with no type, such as constructors, give an empty tooltip. appendMoniker is
			// passed as true so that generic arguments are listed, and the caller's flag picks
			// escaped brackets.
			Type type = this.GetMemberType(member);
			if (type == null)
				return String.Empty;
			return this.FormatCachedTypeName(type, false, true, true, appendMoniker);
		}

		// **************************************************************************
		/// <summary>
		/// Checks if a member is special.
		/// </summary>
		/// <returns>True if the member is special, false otherwise.</returns>
		protected bool IsSpecialMember(MemberInfo member)
		{
			// Accessors, event add/remove methods, operators and constructors carry IsSpecialName,
			// and AddFilteredMembers hides them when listing by kind. PropertyInfo and Type are
			// not checked and count as not special.
			if (member is MethodBase)
				return ((MethodBase)(member)).IsSpecialName;
			else if (member is FieldInfo)
				return ((FieldInfo)(member)).IsSpecialName;
			else if (member is EventInfo)
				return ((EventInfo)(member)).IsSpecialName;
			return false;
		}

		// **************************************************************************
		/// <summary>
		/// Checks if a member is public.
		/// </summary>
		/// <returns>True if the member is public, false otherwise.</returns>
		protected virtual bool IsPublicMember(MemberInfo member)
		{
			// PropertyInfo and EventInfo are not checked and count as public, so they receive the
			// +30 offset in GetMemberKindCode.
			if (member is MethodBase)
				return ((MethodBase)(member)).IsPublic;
			else if (member is FieldInfo)
				return ((FieldInfo)(member)).IsPublic;
			else if (member is Type)
				return ((Type)(member)).IsPublic;
			return true;
		}

		// **************************************************************************
		/// <summary>
		/// Checks if a member is private.
		/// </summary>
		/// <returns>True if the member is private, false otherwise.</returns>
		protected virtual bool IsPrivateMember(MemberInfo member)
		{
			// For a Type, IsNotPublic is true only for a non-public top-level type, so nested
			// private types count as not private. Properties and events always give false.
			if (member is MethodBase)
				return ((MethodBase)(member)).IsPrivate;
			else if (member is FieldInfo)
				return ((FieldInfo)(member)).IsPrivate;
			else if (member is Type)
				return ((Type)(member)).IsNotPublic;
			return false;
		}

		// **************************************************************************
		/// <summary>
		/// Gets the kind code of a member, offset by its visibility.
		/// </summary>
		/// <returns>The kind code of the member (+10 for private, +30 for public).</returns>
		protected virtual int GetMemberKindCode(MemberInfo member)
		{
			// Stays -1 for unmatched members such as constructors, and no visibility offset is
			// added to it. IsEnum is tested before IsValueType because enums are also value types.
			// Worked values: a public method gives 10+30=40, a private field 8+10=18, and a public
			// class 3+30=33.
			int level = -1;
			if (member is PropertyInfo)
				level = 11;
			else if (member is EventInfo)
				level = 7;
			else if (member is MethodInfo)
				level = 10;
			else if (member is FieldInfo)
				level = 8;
			else if (member is Type)
			{
				Type type = (Type)member;
				if (type.IsClass)
					level = 3;
				else if (type.IsEnum)
					level = 6;
				else if (type.IsInterface)
					level = 9;
				else if (type.IsValueType)
					level = 12;
				else
					level = 3;
			}

			if (level >= 0)
			{
				// The private test runs first, so a member that is neither private nor public,
				// such as a protected method, keeps its base code (10).
				if (this.IsPrivateMember(member))
					level += 10;
				else if (this.IsPublicMember(member))
					level += 30;
			}

			return level;
		}

		// **************************************************************************
		protected virtual string GetTypeKindName(Type type)
		{
			// Uses the same test order as GetMemberKindCode: enums are matched before structs, and
			// delegates are classes, so they get ClassKind.
			if (type.IsClass)
				return DocStrings.ClassKind;
			else if (type.IsEnum)
				return DocStrings.EnumKind;
			else if (type.IsInterface)
				return DocStrings.InterfaceKind;
			else if (type.IsValueType)
				return DocStrings.StructKind;
			else
				return DocStrings.OtherKind;
		}

		// **************************************************************************
		/// <summary>
		/// Gets the modifiers on a member.
		/// </summary>
		/// <returns>The modifiers on the member.</returns>
		protected virtual string GetVisibilityName(MemberInfo member)
		{
			// Types get their kind label instead of modifiers. For other members, the modifier
			// words are appended with a leading space, and Trim removes the space when no
			// visibility word came first. Example: a protected abstract method is also virtual in
			// reflection, so it yields "abstract virtual".
			string decl = String.Empty;

			if (member is Type)
				return this.GetTypeKindName((Type)member);

			if (this.IsPrivateMember(member))
				decl = "private";
			else if (this.IsPublicMember(member))
				decl = "public";

			if (member is MethodBase)
			{
				MethodBase method = (MethodBase)member;
				if (method.IsAbstract)
					decl += " abstract";
				if (method.IsVirtual)
					decl += " virtual";
			}

			return decl.Trim();
		}

		// **************************************************************************
		/// <summary>
		/// Gets the direction of a parameter.
		/// </summary>
		/// <returns>The direction of the parameter.</returns>
		protected virtual string GetParameterModifier(ParameterInfo param)
		{
			// An out parameter yields "out"; a parameter with neither flag yields an empty string,
			// which BuildParameterEntries stores as the comment.
			if (param.IsOut)
				return "out";
			else if (param.IsRetval)
				return "ref";
			return String.Empty;
		}
		#endregion

		// **************************************************************************
		#region " MethodBase "
		// **************************************************************************
		/// <summary>
		/// Gets the parameters of a method.
		/// </summary>
		/// <returns>The parameters of the method.</returns>
		protected virtual ParameterInfo[] GetParameterInfos(MemberInfo member)
		{
			// Null means "no parameter list". This covers members that are neither methods nor
			// properties, and properties without index parameters, whose empty array is turned
			// into null. A parameterless method still returns an empty array. Reflection
			// exceptions are swallowed, and the method returns whatever was assigned before the
			// failure.
			ParameterInfo[] parameters = null;
			try
			{
				if (member is MethodBase)
					parameters = ((MethodBase)member).GetParameters();
				if (member is PropertyInfo)
				{
					parameters = ((PropertyInfo)member).GetIndexParameters();
					if (parameters != null && parameters.Length == 0)
						parameters = null;
				}
			}
			catch
			{
			}
			return parameters;
		}

		// **************************************************************************
		/// <summary>
		/// Gets the parameters of a method.
		/// </summary>
		/// <returns>The parameters of the method.</returns>
		protected virtual ISyntaxStyle[] BuildParameterEntries(MemberInfo member, bool appendNamespace)
		{
			// Builds one TypeDeclaration per parameter in declaration order, holding the name,
			// formatted type, modifier and XML param doc. Returning null instead of an empty array
			// lets AddMember leave plain properties and fields without children.
			ParameterInfo[] parameters = this.GetParameterInfos(member);
			if (parameters != null)
			{
				ISyntaxStyle[] list = new TypeDeclaration[parameters.Length];

				for (int i = 0; i < parameters.Length; i++)
				{
					ParameterInfo element = parameters[i];
					ISyntaxStyle param = new TypeDeclaration();
					param.Keyword(element.Name);
					param.Type(this.FormatTypeName(element.ParameterType, appendNamespace));
					param.Comment(this.GetParameterModifier(element));
					param.String(this.GetMemberDescription(null, null, element, XmlCommentType.Param.ToString(), false));

					// The style is reset to None before any flag is ORed in, so several can
					// combine; an optional out parameter, for example, ends with Optional|Out.
					param.Style(CharClass.None);
					if (element.IsOptional)
						param.Style(param.Style() | CharClass.Optional);
					if (element.IsIn)
						param.Style(param.Style() | CharClass.In);
					if (element.IsOut)
						param.Style(param.Style() | CharClass.Out);
					if (element.IsRetval)
						param.Style(param.Style() | CharClass.Retval);

					list[i] = param;
				}

				return list;
			}

			return null;
		}
		#endregion

		// **************************************************************************
		#region " ContextParser "
		// **************************************************************************

		// **************************************************************************
		protected override object ResolveDefaultMember(object data)
		{
			// Used when the base resolver finds nothing. A typed token is first replaced by the
			// Type of its declared type name, found via ResolveMember.
			object variable = base.ResolveDefaultMemberCore(data);
			if (variable == null)
			{
				if (data is ISyntaxToken)
				{
					ISyntaxToken editor = (ISyntaxToken)data;
					if (ParserBase.IsTypedNode(editor))
					{
						string scheme = this.GetNodeTypeName(editor);
						if (scheme != String.Empty)
						{
							ParseFlags flags;
							data = this.ResolveMember(editor, editor.GetLocation(), null, scheme, out flags);
						}
					}
				}

				// Arrays resolve to their element type, so int[] gives int. Any other type uses
				// its first default member: for a class whose default member is the indexer
				// "Item", the result is that property's type.
				if (data is Type)
				{
					// Try to get the element type.
					variable = ((Type)data).GetElementType();

					// Try to get an default member.
					if (variable == null)
					{
						MemberInfo[] members = ((Type)data).GetDefaultMembers();
						if (members != null && members.Length > 0)
						{
							// Default members only supply a name, so the member is fetched again
							// by name and the first match is taken, which is the first overload.
							MemberInfo[] members2 = ((Type)data).GetMember(members[0].Name);
							if (members2 != null && members2.Length > 0)
								variable = this.GetMemberType(members2[0]);
						}
					}
				}
			}

			return variable;
		}
		#endregion

		// **************************************************************************
		#region " ICParser "
		// **************************************************************************

		// **************************************************************************
		protected override object ResolveMemberAt(string symbol, Point virtualPoint, ISyntaxToken editor, string member, int index)
		{
			// ResolveSymbol may rewrite mbr and both points through ref, but the switch below
			// still uses the original member argument.
			object variable = base.ResolveMemberAtCore(symbol, virtualPoint, editor, member, index);
			if (variable != null)
				return variable;

			string mbr = member;
			Point offset = virtualPoint;

			ParseFlags flags;
			variable = this.ResolveSymbol(symbol, editor, ref mbr, ref virtualPoint, ref offset, out flags);

			if (variable is Type)
			{
				Type type = (Type)variable;

				MemberInfo[] members = null;
				// ".ctor" and ".ElementAccess" are pseudo-names for constructors and default
				// members; any other name is looked up with the scope's binding flags.
				switch (member)
				{
					case ".ctor":
						members = type.GetConstructors();
						break;
					case ".ElementAccess":
						members = type.GetDefaultMembers();
						break;
					default:
						members = type.GetMember(member, this.ToBindingFlags(flags));
						break;
				}

				if (members != null && members.Length > 0)
				{
					// index selects an overload, and an out-of-range index falls back to the
					// first. Example: index 5 with two constructors returns members[0].
					return members[(index >= 0 && index < members.Length) ? index : 0];
				}
			}

			return null;
		}

		// **************************************************************************
		protected override object GetParameterTypeAt(object variable, int index)
		{
			// Falls back to the parameter type at position index of a method or indexer. Plain
			// properties give null because GetParameterInfos returns null for them.
			object data = base.GetParameterTypeAtCore(variable, index);
			if (data != null)
				return data;

			// Try to get a method parameter's type.
			if (variable is MemberInfo)
			{
				ParameterInfo[] param = this.GetParameterInfos((MemberInfo)variable);
				if (param != null && index < param.Length)
					return param[index].ParameterType;
			}

			return null;
		}

		// **************************************************************************
		/// <summary>
		/// Commit a member with specified name into the context.
		/// </summary>
		/// <param name="context"></param>
		/// <param name="baseType"></param>
		/// <param name="name"></param>
		/// <param name="scope"></param>
		protected virtual void AddNamedMembers(INodeList context, Type baseType, string name, ParseFlags scope)
		{
			// For the pseudo-names, AddMemberGroup passes the type's formatted name as the node
			// name. Each constructor or default member therefore appears under the type's name,
			// and because the name is non-empty, special-name members such as constructors are not
			// filtered out.
			if (name == ".ctor")
				this.AddMemberGroup(context, baseType.GetConstructors(), baseType, this.FormatTypeName(baseType, ((ISyntaxCollection)(context)).IsSorted()), scope);
			else if (name == ".ElementAccess")
				this.AddMemberGroup(context, baseType.GetDefaultMembers(), baseType, this.FormatTypeName(baseType, ((ISyntaxCollection)(context)).IsSorted()), scope);
			else
			{
				MemberInfo[] members = baseType.GetMember(name, this.ToBindingFlags(scope));
				// GetMember on a class does not see interface members, so when nothing is found
				// the first interface that declares the name is used, looked up with public
				// instance and static defaults. If none matches, an empty array reaches
				// AddFilteredMembers.
				if (members == null || members.Length == 0)
				{
					Type[] interfaces = baseType.GetInterfaces();
					foreach (Type intf in interfaces)
					{
						members = intf.GetMember(name);
						if (members != null && members.Length > 0)
							break;
					}
				}

				// With Qualified scope each node is prefixed with the type name; FullName in scope
				// selects the long form.
				this.AddFilteredMembers(context, members, baseType, (scope & ParseFlags.Qualified) != 0 ? this.FormatQualifiedTypeName(baseType, (scope & ParseFlags.FullName) != 0, ((ISyntaxCollection)(context)).IsSorted()) : String.Empty, name, scope);
			}
		}

		// **************************************************************************
		protected virtual bool IsCachedType(Type type)
		{
			// True only for types added by ExcludeType.
			return type != null && excludedTypes.Contains(type);
		}

		// **************************************************************************
		protected virtual void AddAllMembers(INodeList context, Type baseType, ParseFlags scope)
		{
			BindingFlags flags = this.ToBindingFlags(scope);
			// BooleanMarker members never get a type prefix; the second FormatTypeName argument
			// only asks for escaped brackets.
			string addName = (scope & ParseFlags.Qualified) != 0 && baseType != typeof(ParserBase.BooleanMarker) ? this.FormatTypeName(baseType, true) : String.Empty;

			// Groups are added in this order: properties, methods, events, fields, nested types.
			// Each group goes through AddFilteredMembers with an empty name, so accessor methods
			// and other special-name members are dropped.
			MemberInfo[] property = baseType.GetProperties(flags);
			this.AddFilteredMembers(context, property, baseType, addName, String.Empty, scope);

			MemberInfo[] method = baseType.GetMethods(flags);
			this.AddFilteredMembers(context, method, baseType, addName, String.Empty, scope);

			MemberInfo[] @event = baseType.GetEvents(flags);
			this.AddFilteredMembers(context, @event, baseType, addName, String.Empty, scope);

			MemberInfo[] field = baseType.GetFields(flags);
			this.AddFilteredMembers(context, field, baseType, addName, String.Empty, scope);

			MemberInfo[] nested = baseType.GetNestedTypes(flags);
			this.AddFilteredMembers(context, nested, baseType, addName, String.Empty, scope);

			// Reflection on an interface does not return members of the interfaces it extends, so
			// each of them is walked recursively.
			if (baseType.IsInterface)
			{
				Type[] interfaces = baseType.GetInterfaces();
				foreach (Type intf in interfaces)
					this.AddAllMembers(context, intf, scope);
			}
		}

		// **************************************************************************
		protected virtual void AddMemberGroup(INodeList context, MemberInfo[] list, Type baseType, string addName, ParseFlags scope)
		{
			// Passes addName through as the node name with no prefix, so every member in the list
			// is named alike.
			this.AddFilteredMembers(context, list, baseType, String.Empty, addName, scope);
		}

		// **************************************************************************
		protected virtual void AddFilteredMembers(INodeList context, MemberInfo[] list, Type baseType, string addName, string name, ParseFlags scope)
		{
			for (int i = 0; i < list.Length; i++)
			{
				MemberInfo member = list[i];
				// A private member passes only when it is declared on baseType itself and scope
				// includes Private. An inherited member, whose DeclaringType differs from
				// ReflectedType, is hidden when its declaring type is excluded.
				if (!this.IsPrivateMember(member) || member.DeclaringType == baseType && (scope & ParseFlags.Private) != 0)
				{
					if (member.DeclaringType == member.ReflectedType || !this.IsCachedType(member.DeclaringType))
					{
						if (name == String.Empty && this.IsSpecialMember(member))
							continue;
						// A given name overrides member.Name. With addName "Console" and member
						// WriteLine, the node is named "Console.WriteLine".
						string memberName = name != String.Empty ? name : member.Name;
						// In strict mode BooleanMarker member names are lowercased, so a name such
						// as "Value" would become "value".
						if (baseType == typeof(ParserBase.BooleanMarker) && this.GetStrict())
							memberName = memberName.ToLower();
						if (addName != String.Empty)
							memberName = addName + '.' + memberName;
						this.AddMember(context, member, memberName);
					}
				}
			}
		}

		// **************************************************************************
		/// <summary>
		/// Insert a member into the context.
		/// </summary>
		/// <param name="context"></param>
		/// <param name="member"></param>
		/// <param name="name"></param>
		protected virtual void AddMember(INodeList context, MemberInfo member, string name)
		{
			// A node is created only when TryRegisterNode accepts it; the last argument is false
			// for types. The node key holds the visibility or kind text, and its children hold the
			// parameter entries, which are null for fields and plain properties. Reset is called
			// only after every field has been set.
			int ico = this.GetMemberKindCode(member);
			if (this.TryRegisterNode(context, name, ico, !(member is Type)))
			{
				INode value = this.CreateNode(context, name, ico, true);
				value.SetKey(this.GetVisibilityName(member));

				value.SetTooltip(this.FormatMemberType(member, ((ISyntaxCollection)(context)).IsSorted()));
				// For a type, FormatMemberType formats the type itself, so the tooltip is replaced
				// with the node caption.
				if (member is Type)
					value.SetTooltip(value.GetCaption());

				value.SetChildren(this.BuildParameterEntries(member, ((ISyntaxCollection)(context)).IsSorted()));

				value.SetDescription(this.GetMemberDescription(null, null, member, XmlCommentType.Summary.ToString(), false));
				value.Reset();
			}
		}

		// **************************************************************************
		protected override void AddNodeMembers(ISyntaxToken focus, Point vp, INodeList context, IList subjects, object variable, string name, ParseFlags scope, ref int index)
		{
			base.AddNodeMembersCore(focus, vp, context, subjects, variable, name, scope, ref index);
			if (variable is Type)
			{
				// Snippet scope adds a single template entry instead of the member list.
				if ((scope & ParseFlags.Snippet) != 0)
					this.AddUnresolvedTypeEntry(context, (Type)variable, name);
				else
					this.AddAllMembers(context, (Type)variable, scope);
			}
		}

		// **************************************************************************
		protected virtual void AddUnresolvedTypeEntry(INodeList context, Type type, string command)
		{
			// Uses image code -1 and fills both texts from the type's short name and the command.
			INode cmd = this.CreateNode(context, string.Format(LocalizedStrings.SnippetTemplate, type.Name, command), -1, true);
			cmd.SetHint(string.Format(LocalizedStrings.SnippetTemplateHint, type.Name, command));
		}
		#endregion

		// **************************************************************************
		#region " IParser "
		// **************************************************************************

		// **************************************************************************
		protected override void AddImportedTypes(INodeList context, IList list)
		{
			base.AddImportedTypes(context, list);

			ArrayList uses = new ArrayList();
			foreach (NamespaceReference dataItem in list)
			{
				// CollectTypesInNamespace adds the namespace's types to uses and returns a count.
				// Only static members of those types are offered for imports.
				if (AssemblyTypeIndex.CollectTypesInNamespace(uses, dataItem.Value(), this.GetStrict()) > 0)
				{
					foreach (Type type in uses)
						this.AddAllMembers(context, type, ParseFlags.Static);
				}
			}

			// Registered names are added after all imported namespace members.
			this.AddRegisteredNames(context);
		}

		// **************************************************************************
		protected virtual void AddRegisteredNames(INodeList context)
		{
			IDictionaryEnumerator enumerator = this.typeNames.GetEnumerator();
			enumerator.Reset();
			while (enumerator.MoveNext())
			{
				string name = ((string)(enumerator.Value));
				// Empty names and names starting with "__" are skipped, which hides internal
				// markers such as the "__enum" registration checked by HasEnumMarker.
				if (name != String.Empty)
					if (!name.StartsWith("__"))
						this.AddMember(context, (MemberInfo)enumerator.Key, name);
			}
		}
		/// <summary>
		/// Commit all subject into the context.
		/// </summary>
		/// <param name="context"></param>
		/// <param name="subject"></param>
		/// <param name="focus"></param>
		protected override void AddNamespaceTypes(INodeList context, NamespaceReference subject, ISyntaxToken focus)
		{
			base.AddNamespaceTypesCore(context, subject, focus);
			string name = subject.Name;
			IEnumerator enumerator = AssemblyTypeIndex.TypesByName.Values.GetEnumerator();
			while (enumerator.MoveNext())
			{
				Type type = (Type)enumerator.Current;
				// The namespace comparison ignores case outside strict mode.
				if (String.Compare(type.Namespace, name, !this.GetStrict()) == 0)
					if (!type.IsNestedPublic && !type.IsNestedPrivate && !type.IsNestedAssembly && !type.IsNestedFamily)
						this.AddMember(context, (MemberInfo)type, type.Name);
			}
		}

		protected virtual string FormatGenericTypeName(Type type, bool value, bool showEx, bool delim)
		{
			// Uses the short Name when value is set, or when FullName is null, as it is for
			// generic parameters. Non-generic types are returned unchanged.
			string name = value || type.FullName == null ? type.Name : type.FullName;
			if (type.IsGenericType && name != null)
			{
				int i = name.IndexOf('`');
				if (i >= 0)
				{
					// For a closed generic, FullName carries its bracketed argument list after the
					// arity, and Substring drops it together with the arity.
					// "System.Collections.Generic.Dictionary`2[...]" becomes
					// "System.Collections.Generic.Dictionary".
					name = name.Substring(0, i);
					string gname2 = String.Empty;
					if (showEx)
					{
						Type[] gps = type.GetGenericArguments();
						foreach (Type gp in gps)
						{
							// Arguments are formatted recursively with short names and escaped
							// when delim is set. Dictionary<string,int> with showEx true and delim
							// false gives "Dictionary<String,Int32>".
							gname2 = (gname2 == String.Empty ? String.Empty : gname2 + ",") + this.FormatGenericTypeName(gp, true, true, delim);
						}
					}
					// When delim is set, the brackets are emitted as the HTML entities &lt; and
					// &gt;. If showEx is false, an open generic still gets empty brackets, as in
					// "List<>".
					name += delim ? "&lt;" + gname2 + "&gt;" : "<" + gname2 + ">";
				}
			}

			return name;
		}

		#endregion

		// **************************************************************************
		#region " IContexParser "
		// **************************************************************************

		// **************************************************************************
		protected override void AddNamespaceEntries(INodeList context, IList subjects)
		{
			base.AddNamespaceEntriesCore(context, subjects);

			IEnumerator enumerator = AssemblyTypeIndex.TypesByName.Values.GetEnumerator();
			while (enumerator.MoveNext())
			{
				Type type = (Type)enumerator.Current;
				// Adds types from the global namespace and from namespaces listed in subjects.
				// Names are shown without namespace, and generics show empty brackets such as
				// "List<>", escaped when the list is sorted.
				if (type.Namespace == null || type.Namespace == String.Empty || this.IndexOfNamespace(subjects, type.Namespace) >= 0)
					this.AddMember(context, (MemberInfo)type, this.FormatGenericTypeName(type, true, false, ((ISyntaxCollection)(context)).IsSorted()));
			}
		}

		// **************************************************************************
		/// <summary>
		/// Gets the type or field of a name within context.
		/// </summary>
		/// <param name="name"></param>
		/// <returns>The type or field, null otherwise.</returns>
		protected virtual object FindMemberOfType(Type baseType, string name, ParseFlags scope)
		{
			// Only the first match is used. Interfaces are searched depth-first and only when
			// baseType is itself an interface, because GetMember on an interface does not include
			// the members of the interfaces it extends.
			MemberInfo[] members = baseType.GetMember(name, this.ToBindingFlags(scope));
			object val = members != null && members.Length > 0 ? members[0] : null;
			if (val == null && baseType.IsInterface)
			{
				Type[] interfaces = baseType.GetInterfaces();
				foreach (Type intf in interfaces)
				{
					val = this.FindMemberOfType(intf, name, scope);
					if (val != null)
						return val;
				}
			}
			return val;
		}

		// **************************************************************************
		/// <summary>
		/// Gets the type or field of a name within scope.
		/// </summary>
		/// <param name="name"></param>
		/// <returns>The type or field, null otherwise.</returns>
		protected virtual object ResolveQualifiedName(NamespaceReference subject, ISyntaxToken scope, string name)
		{
			// If an import equals the dotted name, or continues it at a '.', the name is a
			// namespace and a ResolvedName is returned. Otherwise FindDeclaration looks for a
			// declaration.
			string scheme = subject != null ? subject.Name + '.' + name : name;
			foreach (NamespaceReference dataItem in this.GetImports(null, true))
			{
				string value = dataItem.Value();
				if (this.GetStrict() ? value.StartsWith(scheme) : value.ToLower().StartsWith(scheme.ToLower()))
					if (value.Length == scheme.Length || (value[scheme.Length] == '.'))
						return new ResolvedName(scheme, true);
			}

			return this.FindDeclaration(scope, subject != null ? subject.Name + '.' + name : name);
		}

		// **************************************************************************
		/// <summary>
		/// Returns the data type of a name within context.
		/// </summary>
		/// <param name="data"></param>
		/// <param name="virtualPoint"></param>
		/// <param name="name"></param>
		/// <param name="scope"></param>
		/// <returns>A variable data of the word, null otherwise.</returns>
		protected override object ResolveNodeMember(ISyntaxToken data, Point virtualPoint, string name, out ParseFlags scope)
		{
			object value = base.ResolveNodeMemberCore(data, virtualPoint, name, out scope);
			if (value != null)
				return value;

			// Used when the base resolver fails: the enclosing type's declared name is resolved to
			// a Type, and its public instance or static member with this name is looked up.
			ISyntaxToken root = ParserBase.GetEnclosingTypeNode(data);

			if (root != null)
			{
				string scheme = this.GetNodeTypeName(root);
				if (scheme != String.Empty)
				{
					value = this.ResolveMember(root, root.GetLocation(), null, scheme, out scope);
					if (value is Type)
					{
						MemberInfo[] members = ((Type)value).GetMember(name,
							BindingFlags.Instance |
							BindingFlags.Static |
							BindingFlags.Public |
							(this.GetStrict() ? BindingFlags.Default : BindingFlags.IgnoreCase));

						if (members != null && members.Length > 0)
						{
							// The scope is reported as Instance, and the member's value type is
							// returned, not the member itself.
							scope = ParseFlags.Instance;
							return this.GetMemberType(members[0]);
						}
					}
				}
			}

			return null;
		}

		// **************************************************************************
		protected override object ResolveWithImports(object subject, IList subjects, Point virtualPoint, string name, ParseFlags scope, int index)
		{
			object value = base.ResolveWithImportsCore(subject, subjects, virtualPoint, name, scope, index);
			if (value == null)
			{
				if (subject is ISyntaxToken)
				{
					ISyntaxToken dataItem = (ISyntaxToken)subject;
					// A plain token, neither typed nor member access, is tried as a namespace
					// prefix or a declared name.
					if (!ParserBase.IsTypedNode(dataItem) && !ParserBase.IsMemberAccessNode(dataItem))
						value = this.ResolveQualifiedName(null, dataItem, name);
				}

				// A Type subject searches its members, and a namespace subject resolves a dotted
				// child name below it.
				if (subject is Type)
				{
					value = this.FindMemberOfType((Type)subject, name, scope);
				}
				else if (subject is NamespaceReference)
				{
					value = this.ResolveQualifiedName((NamespaceReference)subject, null, name);
				}
			}

			return value;
		}

		// **************************************************************************
		/// <param name="context"></param>
		/// <param name="subject"></param>
		protected virtual void AddIndexerEntry(INodeList context, ISyntaxToken subject)
		{
			// The node uses image code 10, the method base code, with no visibility offset and a
			// fixed "public" key. Its tooltip is the token's "Type" pair value, if present.
			if (this.TryRegisterNode(context, subject.GetText(), 10, false))
			{
				INode value = this.CreateNode(context, subject.GetText(), 10, false);
				value.SetKey("public");

				ISyntaxPair data = subject.FindToken("Type");
				if (data != null)
					value.SetTooltip((string)data.Value);

				// A depth of 146 gets one child (the index) and 145 gets two (the index and the
				// value). Both are typed "Object".
				value.SetChildren(new TypeDeclaration[subject.GetDepth() == 146 ? 1 : 2]);

				ISyntaxStyle param = new TypeDeclaration();
				param.Type(typeof(object).Name);
				param.Keyword(DocStrings.IndexParam);
				value.get_Children()[0] = param;
				if (value.get_Children().Length == 2)
				{
					param = new TypeDeclaration();
					param.Type(typeof(object).Name);
					param.Keyword(DocStrings.ValueParam);
					value.get_Children()[1] = param;
				}

				value.Reset();
			}
		}

		// **************************************************************************
		public override object ResolveMemberKind(ISyntaxToken editor, Point virtualPoint, object value, string name, out ParseFlags flags)
		{
			object obj = base.ResolveMemberKindCore(editor, virtualPoint, value, name, out flags);
			if (obj == null && value is Type)
			{
				// GetMember without flags finds public instance and static members, and the first
				// interface declaring the name is used when the type itself has none.
				MemberInfo[] members = ((Type)value).GetMember(name);
				if (members == null || members.Length == 0)
				{
					Type[] interfaces = ((Type)value).GetInterfaces();
					foreach (Type intf in interfaces)
					{
						members = intf.GetMember(name);
						if (members != null && members.Length > 0)
							break;
					}
				}
				if (members != null && members.Length > 0)
				{
					MemberInfo mbr = members[0];
					// A nested type is marked Static and anything else Instance, and a kind bit is
					// added for methods, properties and fields; events get only Instance. The
					// value type is returned, so a constructor match yields null.
					flags = mbr is Type ? ParseFlags.Static : ParseFlags.Instance;
					if (mbr is MethodBase)
						flags = flags | ParseFlags.Method;
					if (mbr is PropertyInfo)
						flags = flags | ParseFlags.Property;
					if (mbr is FieldInfo)
						flags = flags | ParseFlags.Field;
					obj = this.GetMemberType(mbr);
				}
			}
			return obj;
		}

		// **************************************************************************
		/// <summary>
		/// Commit all members within context.
		/// </summary>
		/// <param name="focus"></param>
		/// <param name="data"></param>
		/// <param name="prefix"></param>
		/// <param name="flags"></param>
		public override void AddObjectMembers(INodeList focus, object data, string prefix, ParseFlags flags)
		{
			base.AddObjectMembersCore(focus, data, prefix, flags);
			if (data is ISyntaxToken)
			{
				ISyntaxToken editor = data as ISyntaxToken;

				// With the Imports flag, members named by prefix are collected from every type in
				// each imported namespace.
				if ((flags & ParseFlags.Imports) != 0)
				{
					ArrayList pool = new ArrayList();
					foreach (NamespaceReference dataItem in this.GetImports(editor, false))
					{
						AssemblyTypeIndex.CollectTypesInNamespace(pool, dataItem.Value(), this.GetStrict());
						foreach (Type type in pool)
							this.AddNamedMembers(focus, type, prefix, flags);
					}
				}

				// Tokens at depth 145 or 146 also get a synthetic indexer entry from
				// AddIndexerEntry.
				if (editor.GetDepth() == 146 || editor.GetDepth() == 145)
					this.AddIndexerEntry(focus, editor);
			}

			if (data is Type)
				this.AddNamedMembers(focus, (Type)data, prefix, flags);
		}

		// **************************************************************************
		public override string GetMemberDescription(INodeList context, ISyntaxToken data, object item, string prefix, bool param)
		{
			string str = base.GetMemberDescriptionCore(context, data, item, prefix, param);

			string info = String.Empty;
			// XML docs apply to members and parameters, and a namespace gets a label followed by
			// its full value.
			if (item is MemberInfo)
			{
				info = XmlDocCommentReader.GetMemberDoc((MemberInfo)item);
			}
			else if (item is ParameterInfo)
			{
				info = XmlDocCommentReader.GetParameterDoc((ParameterInfo)item);
			}
			else if (item is NamespaceReference)
			{
				info = DocStrings.NamespaceLabel + " " + ((NamespaceReference)item).Value();
			}

			// The base text comes first and the doc text is appended after the separator. When the
			// base text is null or empty, the doc text is used alone.
			if (str == null || str == String.Empty)
				str = info;
			else if (info != String.Empty)
				str += DocStrings.DescriptionSeparator + info;

			return str;
		}
		#endregion

		// **************************************************************************
		#region " dotnet "
		// **************************************************************************
		protected virtual string ResolveBracketedType(string typeName)
		{
			// Expands a registered short name that is followed by brackets. If "MyList" is
			// registered to System.Collections.ArrayList, then "MyList[]" becomes
			// "System.Collections.ArrayList[]"; anything else is returned unchanged.
			int left = typeName.IndexOf("[");
			if (left >= 0)
			{
				object type = this.GetTypeByName(typeName.Substring(0, left));
				if (type != null)
					return ((Type)type).FullName + typeName.Substring(left);
			}

			return typeName;
		}

		protected override object ResolveNamedObject(ISyntaxToken data, string word)
		{
			// The bare name is tried first, then each import's name joined to the word with a '.';
			// the first hit wins.
			object type = this.LookupName(word);
			if (type == null)
			{
				foreach (NamespaceReference dataItem in this.GetImports(data, false))
				{
					type = this.LookupName(dataItem.Name + '.' + word);
					if (type != null)
						break;
				}
			}

			return type;
		}

		protected override bool HasEnumMarker()
		{
			// The "__enum" key is already lowercase, so it matches in both strict and non-strict
			// mode.
			return types.Contains("__enum");
		}

		protected override object ResolveEnumType(object data)
		{
			// Enums resolve to themselves. System.Boolean maps to BooleanMarker, whose members
			// AddAllMembers lists without a prefix and lowercases in strict mode.
			object variable = base.ResolveEnumType(data);
			if (variable == null && data is Type)
			{
				if (((Type)data).IsEnum)
				{
					variable = data;
				}
				else if (((Type)data).FullName == "System.Boolean")
				{
					variable = typeof(ParserBase.BooleanMarker);
				}
			}

			return variable;
		}

		// **************************************************************************
		protected override IList GetImportedNamespaces()
		{
			// Works on a copy, so adding assembly namespaces does not change ImportedNamespaces.
			IList list = new ArrayList(this.ImportedNamespaces());
			foreach (string name in AssemblyTypeIndex.NamespacesIn(assemblies))
				list.Add(name);
			return list;
		}

		// **************************************************************************
		protected virtual bool TryFindAssembly(string name, out Assembly value)
		{
			// Searches only assemblies already loaded in the current AppDomain. The simple name is
			// compared without regard to case, and the first match is returned.
			Assembly[] list = AppDomain.CurrentDomain.GetAssemblies();
			foreach (Assembly info in list)
			{
				if (String.Compare(info.GetName().Name, name, true) == 0)
				{
					value = info;
					return true;
				}
			}

			value = null;
			return false;
		}
		#endregion

		// **************************************************************************
		#region " ICParser Members "
		// **************************************************************************
		/// <summary>
		/// Gets a type defined in the context.
		/// </summary>
		/// <param name="name"></param>
		/// <returns>The type.</returns>
		// *************************************************************************
		public virtual object GetTypeByName(string name)
		{
			// Applies the same key transform as RegisterTypeWithImport; a missing name gives null
			// from the Hashtable indexer.
			return types[this.GetStrict() ? name : name.ToLower()];
		}

		// *************************************************************************
		public override object LookupName(string name)
		{
			// look in teh context first
			if (name == null || name == String.Empty)
				return null;
			// Registered names take precedence over assembly types. The assembly search first
			// expands bracketed registered names.
			object val = this.GetTypeByName(name);
			if (val == null)
				// look the assemblies
				return AssemblyTypeIndex.ResolveType(this.ResolveBracketedType(name), assemblies, this.GetStrict());
			else
				return val;
		}

		// *************************************************************************
		public void RegisterType(string name, Type type)
		{
			// Registers the type without adding its namespace to the imports.
			this.RegisterTypeWithImport(name, type, false);
		}

		// *************************************************************************
		public void RegisterTypeWithImport(string name, Type type, bool usens)
		{
			// Writes both local maps and the shared index. When usens is set, the type's namespace
			// is added to ImportedNamespaces once, unless it is empty.
			types[this.GetStrict() ? name : name.ToLower()] = type;
			typeNames[type] = name;
			AssemblyTypeIndex.RegisterType(type, usens);
			if (usens && type.Namespace != null && type.Namespace != String.Empty)
				if (this.ImportedNamespaces().IndexOf(type.Namespace) < 0)
					this.ImportedNamespaces().Add(type.Namespace);
		}

		// *************************************************************************
		public bool UnregisterType(string name)
		{
			// Uses the same key transform as registration; the entry is removed from both maps and
			// the shared index. Returns false when the name was not registered.
			name = this.GetStrict() ? name : name.ToLower();
			object o = types[name];
			if (o != null)
			{
				types.Remove(name);
				typeNames.Remove(o);
				AssemblyTypeIndex.UnregisterType((Type)o);
				return true;
			}
			else
				return false;
		}
		bool ITypeRegistry.UnregisterType(string name)
		{
			return this.UnregisterType(name);
		}

		// *************************************************************************
		// add assembly to be searched during .net parsing
		public virtual void RegisterAssembly(Assembly value)
		{
			// Stored both in the local list and in the shared AssemblyTypeIndex.
			assemblies.Add(value);
			AssemblyTypeIndex.RegisterAssembly(value);
		}

		// *************************************************************************
		public virtual bool UnregisterAssembly(Assembly value, bool disposeTypes)
		{
			// Removes the first occurrence from the local list. The shared index and the cached
			// XML docs are dropped only when disposeTypes is set. Returns whether the assembly was
			// in the list.
			int index = assemblies.IndexOf(value);
			if (index >= 0)
			{
				assemblies.RemoveAt(index);
				if (disposeTypes)
				{
					AssemblyTypeIndex.UnregisterAssembly(value);
					XmlDocCommentReader.ForgetAssemblyDocs(value);
				}
			}

			return index >= 0;
		}

		// *************************************************************************
		// Loads and adds an assembly into the context.
		public virtual bool LoadAssembly(string name)
		{
			// Resolution order: an already loaded assembly with this simple name, then a file
			// path, then Assembly.Load by display name. Load failures surface as exceptions to the
			// caller.
			if (name == null || name == string.Empty)
				return false;
			Assembly assembly = null;

			if (!this.TryFindAssembly(name, out assembly))
			{
				FileInfo file = new FileInfo(name);
				if (file.Exists)
					assembly = Assembly.LoadFile(file.FullName);
				else
					assembly = Assembly.Load(name);
			}

			if (assembly != null)
				this.RegisterAssembly(assembly);

			return assembly != null;
		}
		bool ITypeRegistry.LoadAssembly(string name)
		{
			return this.LoadAssembly(name);
		}

		// *************************************************************************
		// Unload an assembly from the context.
		public virtual bool UnregisterAssemblyByName(string name, bool disposeTypes)
		{
			Assembly assembly;
			// Only assemblies loaded in the AppDomain can be found by name; otherwise the result
			// is false.
			if (!this.TryFindAssembly(name, out assembly))
				return false;

			return this.UnregisterAssembly(assembly, disposeTypes);
		}
		bool ITypeRegistry.UnregisterAssemblyByName(string name, bool flag)
		{
			return this.UnregisterAssemblyByName(name, flag);
		}

		// *************************************************************************
		public void RegisterLoadedAssemblies()
		{
			// Registers every assembly loaded at the time of the call; assemblies loaded later are
			// not picked up.
			Assembly[] list = AppDomain.CurrentDomain.GetAssemblies();
			foreach (Assembly info in list)
				this.RegisterAssembly(info);
		}

		// *************************************************************************
		public void LoadDefaultAssemblies()
		{
			// Each call goes through LoadAssembly, so assemblies that are already loaded are
			// reused instead of being loaded again.
			this.LoadAssembly("mscorlib");
			this.LoadAssembly("System");
			this.LoadAssembly("System.Drawing");
			this.LoadAssembly("System.Windows.Forms");
		}
		public virtual void ClearAssemblies()
		{
			// Clears only the local list; the shared AssemblyTypeIndex keeps its assembly entries.
			assemblies.Clear();
		}

		// *************************************************************************
		public void ClearTypes()
		{
			// Clears only the local maps; registrations made in AssemblyTypeIndex stay in place.
			types.Clear();
			typeNames.Clear();
		}

		// *************************************************************************
		public void ExcludeType(Type value)
		{
			// Hashtable.Add throws ArgumentException when the type is already excluded;
			// IncludeType checks membership first, so removing an absent type does nothing.
			excludedTypes.Add(value, value);
		}
		void ITypeRegistry.ExcludeType(Type value)
		{
			this.ExcludeType(value);
		}

		// *************************************************************************
		public void IncludeType(Type value)
		{
			if (excludedTypes.Contains(value))
				excludedTypes.Remove(value);
		}
		void ITypeRegistry.IncludeType(Type value)
		{
			this.IncludeType(value);
		}

		// *************************************************************************
		public Hashtable RegisteredTypes
		{
			// Exposes the live table, so callers' changes affect lookups and must use the same key
			// case.
			get { return types; }
		}
		Hashtable ITypeRegistry.RegisteredTypes
		{
			get { return this.RegisteredTypes; }
		}

		// *************************************************************************
		public IList Assemblies
		{
			// Exposes the live list that LookupName and GetImportedNamespaces read.
			get { return assemblies; }
		}
		IList ITypeRegistry.Assemblies
		{
			get { return this.Assemblies; }
		}
		#endregion

		// **************************************************************************

		public class XmlDocCommentReader
		{
			// **************************************************************************
			private static Hashtable docCache = new Hashtable();
			/// <summary>
			/// An empty string means the directory is not yet known, and CoreLibDirectory fills it
			/// on first use.
			/// </summary>
			internal static string coreLibDirectory = string.Empty;
			/// <summary>
			/// Flattens a doc node to text: element tags contribute nothing, attributes come before
			/// child nodes, and child nodes follow in document order. "Returns a &lt;see
			/// cref=\"T:System.String\"/&gt; value" becomes "Returns a System.String value".
			/// </summary>
			private static string GetNodeText(XmlNode a_node)
			{
				string comment = string.Empty;
				if (a_node is XmlText || a_node is XmlAttribute)
				{
					comment = a_node.InnerText;
					// Attribute values of <see cref="..."/> style content carry an ID such as
					// "T:System.String". The kind prefix is dropped, and any ".#ctor" suffix is
					// cut off, so that only the readable name remains.
					int num = a_node is XmlAttribute ? comment.IndexOf(":") : -1;
					if (num >= 0)
						comment = comment.Substring(num + 1);
					num = comment.IndexOf(".#ctor");
					if (num >= 0)
						comment = comment.Substring(0, num);
				}
				else
				{
					if (a_node.Attributes != null)
						foreach (XmlAttribute attr in a_node.Attributes)
							comment += GetNodeText(attr);

					if (a_node.HasChildNodes)
						foreach (XmlNode node in a_node.ChildNodes)
							comment += GetNodeText(node);
				}

				return comment;
			}
			/// <summary>
			/// Depth-first preorder search with an exact, case-sensitive name match; the node
			/// itself is tested first and the first hit is returned.
			/// </summary>
			private static XmlNode FindNode(XmlNode a_node, string a_prop)
			{
				if (a_node != null)
				{
					if (a_node.Name.Equals(a_prop))
						return a_node;

					if (a_node.HasChildNodes)
						foreach (XmlNode node in a_node.ChildNodes)
						{
							XmlNode result = FindNode(node, a_prop);
							if (result != null)
								return result;
						}
				}

				return null;

			}
			/// <summary>
			/// Returns the member's ID from its "name" attribute, such as "M:Ns.T.M(System.Int32)",
			/// or an empty string when the attribute is missing.
			/// </summary>
			private static string GetMemberName(XmlNode member)
			{
				if (member.Attributes != null)
					foreach (XmlAttribute attr in member.Attributes)
						if (attr.Name == "name")
							return attr.InnerText;

				return String.Empty;
			}
			private static string GetSummary(XmlNode member)
			{
				// Takes the first <summary> found anywhere under the member; a member without one
				// maps to an empty string.
				XmlNode summary = FindNode(member, "summary");
				if (summary == null)
					return String.Empty;

				return GetNodeText(summary);
			}
			private static void AddParamDocs(string memberName, XmlNode member, Hashtable a_sums)
			{
				if (member.HasChildNodes)
					foreach (XmlNode node in member.ChildNodes)
						if (node.Name.Equals("param"))
						{
							XmlAttribute attr = node.Attributes["name"];
							if (attr != null)
								a_sums[memberName + ".param:" + attr.Value] = GetNodeText(node);
						}
			}
			private static void LoadDocFile(string a_file, Hashtable a_sums)
			{
				XmlDocument doc = new XmlDocument();
				// With no resolver, the document cannot fetch external DTDs or entities while
				// loading. Load errors propagate to the catch in GetDocsForAssembly.
				doc.XmlResolver = null;
				doc.Load(a_file);

				XmlNode ndMembers = FindNode(doc, "members");

				if (ndMembers != null)
				{
					// Walks the direct children of <members>; a later entry with the same ID
					// overwrites an earlier one.
					for (XmlNode a_node = ndMembers.FirstChild; a_node != null; a_node = a_node.NextSibling)
					{
						string memberName = GetMemberName(a_node);
						if (memberName.IndexOf(".Clear") >= 0)
							a_sums[memberName] = GetSummary(a_node);
						else
							a_sums[memberName] = GetSummary(a_node);

						if (a_node.HasChildNodes)
							AddParamDocs(memberName, a_node, a_sums);

					}
				}
			}
			internal static object GetDocsForAssembly(Assembly assembly)
			{
				// An empty table is cached even when no file exists or loading fails, so the same
				// assembly is not searched again.
				object obj = docCache[assembly];
				if (obj == null)
				{
					obj = new Hashtable();
					if (assembly.Location != null && assembly.Location != string.Empty)
						try
						{
							// Looks first for "Foo.xml" beside "Foo.dll", then for the same file
							// name in the core library directory.
							FileInfo info = new FileInfo(System.IO.Path.ChangeExtension(assembly.Location, "xml"));
							if (!info.Exists && CoreLibDirectory != string.Empty)
							{
								info = new FileInfo(CoreLibDirectory + System.IO.Path.ChangeExtension(System.IO.Path.GetFileName(assembly.Location), "xml"));
							}

							if (info.Exists)
								LoadDocFile(info.FullName, (Hashtable)obj);
						}
						catch
						{
						}
				}
				docCache[assembly] = obj;
				return obj;
			}
			protected internal static void ForgetAssemblyDocs(Assembly assembly)
			{
				// After removal, the next GetCachedDocs call reloads the file.
				if (docCache.Contains(assembly))
					docCache.Remove(assembly);
			}
			protected internal static object GetCachedDocs(Assembly assembly)
			{
				object obj = docCache[assembly];
				if (obj == null)
					obj = GetDocsForAssembly(assembly);

				return obj;
			}
			protected static string LookupDocText(string postfix, Type baseType, string name, string parms)
			{
				if (baseType.Assembly == null)
					return null;

				// The key has the form kind, colon, type FullName, then ".name" and the parameter
				// suffix, for example "P:System.Collections.ArrayList.Count". Types pass an empty
				// name, which gives "T:System.String".
				Hashtable ht = (Hashtable)GetCachedDocs(baseType.Assembly);
				object obj = ht[postfix + ":" + baseType.FullName + (name != string.Empty ? "." + name : string.Empty) + parms];
				// A missing key returns null, so BuildDocKey falls back to DeclaringType and the
				// base-type loop.
				if (obj == null)
					return null;

				// A line break followed by indentation collapses to one space: "Gets\r\n    the
				// value" becomes "Gets the value".
				return whitespaceRegex.Replace(obj.ToString().Trim(), " ");
			}
			protected static string BuildDocKey(MemberInfo member, string parms)
			{
				if (member.Name == null)
					return string.Empty;

				string postfix = string.Empty;
				// Constructor names take the doc-ID form "#ctor", so a key reads "M:Ns.T.#ctor".
				// For types the name part is cleared, because the key ends at the type's FullName.
				string selecter = member.Name.Replace(".ctor", "#ctor");
				switch (member.MemberType)
				{
					case MemberTypes.Method:
					case MemberTypes.Constructor:
						postfix = "M";
						break;
					case MemberTypes.Field:
						postfix = "F";
						break;
					case MemberTypes.Event:
						postfix = "E";
						break;
					case MemberTypes.NestedType:
					case MemberTypes.TypeInfo:
						postfix = "T";
						selecter = string.Empty;
						break;
					case MemberTypes.Property:
						postfix = "P";
						break;
					default:
						return string.Empty;
				}

				if (member is MethodInfo)
				{
					ParameterInfo[] parmss = ((MethodInfo)member).GetParameters();
					if (parmss.Length > 0)
					{
						string parmsList = string.Empty;
						for (int i = 0; i < parmss.Length; i++)
						{
							ParameterInfo info = parmss[i];
							// By-ref types use '@' as in doc IDs, so "System.Int32&" becomes
							// "System.Int32@".
							string parmsName = info.ParameterType.ToString().Replace('&', '@');
							parmsList = parmsList == string.Empty ? parmsName : parmsList + "," + parmsName;
						}
						selecter = selecter + "(" + parmsList + ")";
					}
				}
				object obj = null;

				// A type is looked up as itself. Other members try their ReflectedType first and
				// then their DeclaringType, so an inherited member can still be found under the
				// type that declares it.
				Type baseType = member is Type ? (Type)member : member.ReflectedType;

				if (baseType != null)
					obj = LookupDocText(postfix, baseType, selecter, parms);

				if (obj == null && member.DeclaringType != null)
					obj = LookupDocText(postfix, member.DeclaringType, selecter, parms);

				if (obj == null)
				{
					while (baseType != null)
					{
						baseType = baseType.BaseType;
						if (baseType != null)
						{
							obj = LookupDocText(postfix, member.DeclaringType, selecter, parms);
							if (obj != null)
								break;
						}
					}
				}

				if (obj == null)
					return string.Empty;

				return obj.ToString();
			}
			public static string GetParameterDoc(ParameterInfo parameter)
			{
				// Returns empty when docs are disabled; otherwise the member's key is extended
				// with ".param:" and the parameter name.
				if (xmlDocsEnabled == false || parameter.Member == null)
					return string.Empty;
				return BuildDocKey(parameter.Member, ".param:" + parameter.Name);
			}
			public static string GetMemberDoc(MemberInfo member)
			{
				if (xmlDocsEnabled == false)
					return string.Empty;
				// Returns empty when docs are disabled; otherwise the member's own doc key is used
				// with no suffix.
				return BuildDocKey(member, string.Empty);
			}

			// **************************************************************************
			public static string CoreLibDirectory
			{
				get
				{
					// Set from the mscorlib location plus a trailing backslash. If no mscorlib is
					// loaded the field stays empty, and the search runs again on the next call.
					if (coreLibDirectory == string.Empty)
					{
						Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();

						for (int i = 0; i < assemblies.Length; i++)
						{
							// get name of assembly
							Assembly assem = assemblies[i];
							AssemblyName aname = assem.GetName();

							// check name of assembly
							if (aname != null && string.Compare(aname.Name, "mscorlib", true) == 0)
								coreLibDirectory = string.Format("{0}\\", System.IO.Path.GetDirectoryName(assem.Location));
						}
					}

					return coreLibDirectory;
				}
			}
			public static bool XmlDocsEnabled
			{
				// Static switch shared by all instances; it gates GetMemberDoc and GetParameterDoc
				// without clearing the cache.
				get { return xmlDocsEnabled; }
				set { xmlDocsEnabled = value; }
			}
			/// <summary>
			/// Requires at least one whitespace character after the line break, so a bare newline
			/// with no following whitespace is kept.
			/// </summary>
			private static Regex whitespaceRegex = new Regex(@"((\r\n)|(\n)|(\r))(\s)+", RegexOptions.Multiline);
			private static bool xmlDocsEnabled = true;

		}
	}
	// **************************************************************************
}
