/*
 * Keeps a static, process-wide index of types and namespaces from loaded assemblies and answers
 * name lookups against it. RegisterAssembly files each non-hidden type under its full name with
 * any generic arity suffix removed, and adds the assembly to its namespace's set.
 * UnregisterAssembly reverses this, and ResolveType, NamespacesIn and CollectTypesInNamespace read
 * the tables. Small holders for resolved names and completion items sit alongside.
 */
namespace VelneNo.Syntax.Parsers
{
	internal class ResolvedName : NamespaceReference
	{
		private bool useSsl;
		private string name = string.Empty;
		private string serverName = string.Empty;

		public ResolvedName(string name, bool useSsl)
		{
			this.name = name;
			this.useSsl = useSsl;
		}

		/// <summary>
		/// Returns ServerName when it is non-empty, else Name; because the test is against the
		/// empty string, a ServerName set to null comes back as null.
		/// </summary>
		public string Value()
		{
			if (serverName == string.Empty)
			{
				return name;
			}
			return serverName;
		}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public string ServerName
		{
			get { return serverName; }
			set { serverName = value; }
		}

		public bool UseSsl
		{
			get { return useSsl; }
			set { useSsl = value; }
		}
	}

	internal class AssemblyTypeIndex
	{
		private static System.Collections.Hashtable loadedAssemblies = new System.Collections.Hashtable();
		private static System.Collections.Hashtable typesByName = new System.Collections.Hashtable();
		private static System.Collections.Hashtable namespaces = new System.Collections.Hashtable();
		private static System.Collections.Hashtable types = new System.Collections.Hashtable();

		/// <summary>
		/// Cuts the backtick suffix from generic names, so System.Action`2 becomes System.Action;
		/// Action`1 and Action`2 then share one key and the one registered last wins.
		/// </summary>
		protected static string GetTypeName(System.Type type)
		{
			string name = type.FullName;
			if (type.IsGenericType)
			{
				int index = name.IndexOf('`');
				if (index >= 0)
				{
					name = name.Substring(0, index);
				}
			}
			return name;
		}

		/// <summary>
		/// The name cache is checked first, and case-sensitively whatever caseSensitive says; a
		/// cached type from an assembly outside the list gives null at once, with no further
		/// lookup.
		/// </summary>
		public static object ResolveType(string name, System.Collections.IList assemblies, bool caseSensitive)
		{
			object result = typesByName[name];
			if (result != null)
			{
				if (!assemblies.Contains(((System.Type)result).Assembly))
				{
					return null;
				}
				return result;
			}
			try
			{
				result = System.Type.GetType(name, false, !caseSensitive);
				if (result == null)
				{
					// Stops at the first non-hidden match; otherwise result ends as whatever the
					// last assembly returned, null or a hidden type, and any exception leaves
					// result as it stood.
					foreach (System.Reflection.Assembly assembly in assemblies)
					{
						result = assembly.GetType(name, false, !caseSensitive);
						if (result != null && !IsHiddenType((System.Type)result))
						{
							break;
						}
					}
				}
			}
			catch
			{
			}
			return result;
		}

		/// <summary>
		/// Adds each namespace whose set holds at least one given assembly; the break prevents
		/// duplicates, and the order follows the hashtable.
		/// </summary>
		public static System.Collections.IList NamespacesIn(System.Collections.IList assemblies)
		{
			System.Collections.IList result = new System.Collections.ArrayList();
			System.Collections.IDictionaryEnumerator enumerator = namespaces.GetEnumerator();
			enumerator.Reset();
			while (enumerator.MoveNext())
			{
				System.Collections.Hashtable namespaceAssemblies = (System.Collections.Hashtable)enumerator.Value;
				foreach (System.Reflection.Assembly assembly in assemblies)
				{
					if (namespaceAssemblies.Contains(assembly))
					{
						result.Add(enumerator.Key);
						break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Clears list first, then scans only the types table; RegisterAssembly registers with
		/// listed false, so only types registered with listed true appear here.
		/// </summary>
		public static int CollectTypesInNamespace(System.Collections.IList list, string namespaceName, bool caseSensitive)
		{
			list.Clear();
			foreach (System.Type type in types.Keys)
			{
				if (string.Compare(type.Namespace, namespaceName, !caseSensitive) == 0)
				{
					list.Add(type);
				}
			}
			return list.Count;
		}

		public static void RegisterType(System.Type type, bool listed)
		{
			typesByName[GetTypeName(type)] = type;
			if (listed)
			{
				types[type] = type;
			}
		}

		/// <summary>
		/// Removal is by the stripped name, so whichever type currently holds that key is dropped,
		/// even one of another generic arity.
		/// </summary>
		public static void UnregisterType(System.Type type)
		{
			string name = GetTypeName(type);
			if (typesByName.Contains(name))
			{
				typesByName.Remove(name);
			}
			if (types.Contains(type))
			{
				types.Remove(type);
			}
		}

		public static void AddNamespaceAssembly(string namespaceName, System.Reflection.Assembly assembly)
		{
			object existing = namespaces[namespaceName];
			System.Collections.Hashtable namespaceAssemblies = existing != null ? (System.Collections.Hashtable)existing : new System.Collections.Hashtable();
			namespaceAssemblies[assembly] = assembly;
			if (existing == null)
			{
				namespaces[namespaceName] = namespaceAssemblies;
			}
		}

		/// <summary>
		/// Drops the namespace once its set is empty, so NamespacesIn stops reporting it.
		/// </summary>
		public static void RemoveNamespaceAssembly(string namespaceName, System.Reflection.Assembly assembly)
		{
			object existing = namespaces[namespaceName];
			if (existing != null)
			{
				System.Collections.Hashtable namespaceAssemblies = (System.Collections.Hashtable)existing;
				if (namespaceAssemblies.Contains(assembly))
				{
					namespaceAssemblies.Remove(assembly);
				}
				if (namespaceAssemblies.Count == 0)
				{
					namespaces.Remove(namespaceName);
				}
			}
		}

		/// <summary>
		/// Nested types count as hidden even when public, and so do names starting with "$$",
		/// "&lt;" or "__".
		/// </summary>
		public static bool IsHiddenType(System.Type type)
		{
			return type.IsSpecialName || type.IsNotPublic || type.IsNestedPublic || type.IsNestedPrivate || type.IsNestedAssembly || type.IsNestedFamily || type.Name.StartsWith("$$") || type.Name.StartsWith("<") || type.Name.StartsWith("__");
		}

		/// <summary>
		/// Each assembly is indexed once; it is marked loaded before GetTypes runs, so if that
		/// throws the assembly stays marked with its types unregistered.
		/// </summary>
		public static void RegisterAssembly(System.Reflection.Assembly assembly)
		{
			if (!loadedAssemblies.Contains(assembly))
			{
				loadedAssemblies[assembly] = assembly;
				try
				{
					foreach (System.Type type in assembly.GetTypes())
					{
						if (!IsHiddenType(type))
						{
							RegisterType(type, false);
							if (type.Namespace != null && type.Namespace != string.Empty)
							{
								AddNamespaceAssembly(type.Namespace, assembly);
							}
						}
					}
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Uses a looser filter than IsHiddenType, so non-public and nested types also reach
		/// UnregisterType; the assembly leaves the loaded set even if GetTypes throws.
		/// </summary>
		public static void UnregisterAssembly(System.Reflection.Assembly assembly)
		{
			if (loadedAssemblies.Contains(assembly))
			{
				try
				{
					foreach (System.Type type in assembly.GetTypes())
					{
						if (!type.IsSpecialName && !type.Name.StartsWith("_"))
						{
							UnregisterType(type);
							if (type.Namespace != null && type.Namespace != string.Empty)
							{
								RemoveNamespaceAssembly(type.Namespace, assembly);
							}
						}
					}
				}
				catch
				{
				}
				loadedAssemblies.Remove(assembly);
			}
		}

		/// <summary>
		/// These properties return the shared tables themselves, so changes through them alter the
		/// index for every caller.
		/// </summary>
		public static System.Collections.Hashtable LoadedAssemblies
		{
			get { return loadedAssemblies; }
		}

		public static System.Collections.Hashtable TypesByName
		{
			get { return typesByName; }
		}

		public static System.Collections.Hashtable Types
		{
			get { return types; }
		}

		public static System.Collections.Hashtable Namespaces
		{
			get { return namespaces; }
		}
	}

	internal class CompletionItem
	{
		private string name;
		private System.Collections.ArrayList items;

		public CompletionItem()
		{
			items = new System.Collections.ArrayList();
		}

		public CompletionItem(string name) : this()
		{
			this.name = name;
		}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public System.Collections.ArrayList Items
		{
			get { return items; }
		}
	}
}
