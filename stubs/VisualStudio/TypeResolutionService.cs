// Stand-in for Visual Studio's web designer type service: finds types and assemblies among the
// assemblies loaded in the designer's application domain.
using System;
using System.Collections;
using System.ComponentModel.Design;
using System.Reflection;

namespace Microsoft.Web.Design
{
	public class TypeResolutionService : ITypeDiscoveryService, ITypeResolutionService
	{
		public ICollection GetTypes(Type baseType, bool excludeGlobalTypes)
		{
			ArrayList types = new ArrayList();
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (excludeGlobalTypes && assembly.GlobalAssemblyCache)
					continue;
				Type[] exported;
				try
				{
					exported = assembly.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					exported = e.Types;
				}
				foreach (Type type in exported)
					if (type != null && (baseType == null || baseType.IsAssignableFrom(type)))
						types.Add(type);
			}
			return types;
		}

		public Assembly GetAssembly(AssemblyName name, bool throwOnError)
		{
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
				if (AssemblyName.ReferenceMatchesDefinition(name, assembly.GetName()))
					return assembly;
			try
			{
				return Assembly.Load(name);
			}
			catch
			{
				if (throwOnError)
					throw;
				return null;
			}
		}

		public Assembly GetAssembly(AssemblyName name)
		{
			return GetAssembly(name, false);
		}

		public string GetPathOfAssembly(AssemblyName name)
		{
			Assembly assembly = GetAssembly(name, false);
			return assembly == null ? null : assembly.Location;
		}

		public Type GetType(string name, bool throwOnError, bool ignoreCase)
		{
			Type type = Type.GetType(name, false, ignoreCase);
			if (type == null)
				foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
					if ((type = assembly.GetType(name, false, ignoreCase)) != null)
						break;
			if (type == null && throwOnError)
				throw new TypeLoadException(name);
			return type;
		}

		public Type GetType(string name, bool throwOnError)
		{
			return GetType(name, throwOnError, false);
		}

		public Type GetType(string name)
		{
			return GetType(name, false, false);
		}

		public void ReferenceAssembly(AssemblyName name)
		{
			GetAssembly(name, true);
		}
	}
}
