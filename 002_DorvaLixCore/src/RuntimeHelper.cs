using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;

namespace DorvaLix.Core
{
	/// <summary>
	/// Returns metadata to assist with run-time serialization and activation
	/// outside of .NET
	/// </summary>
	public static class RuntimeHelper
	{
		/// <summary>
		/// Returns the full name of this assembly
		/// </summary>
		public static string AssemblyName
		{
			get
			{
				var myAsm = Assembly.GetExecutingAssembly();
				return myAsm.FullName;
			}
		}

		/// <summary>
		/// Returns the .NET runtime type (System.Type) from a type name string
		/// </summary>
		/// <param name="TypeName"></param>
		/// <returns></returns>
		public static Type GetRuntimeType(string TypeName)
		{
			// The executing assembly is searched first; after that, the first loaded assembly that
			// matches wins.
			var runtimeType = Assembly.GetExecutingAssembly().GetType(TypeName);
			if (runtimeType != null)
				return runtimeType;
			// Check loaded assemblies
			var AppAssemblies = AppDomain.CurrentDomain.GetAssemblies();
			foreach (var a in AppAssemblies)
			{
				runtimeType = a.GetType(TypeName);
				if (runtimeType != null)
					break;
			}

			// This method throws when the type is not found, whereas
			// TypeExtensions.GetTypeFromAssembly returns null.
			if (runtimeType == null)
				throw new RuntimeTypeNotFoundException(TypeName);
			return runtimeType;
		}
		/// <summary>
		/// Returns all types of the loaded .NET app domain that
		/// match a specific namespace.
		/// </summary>
		/// <param name="Namespace"></param>
		/// <returns></returns>
		public static List<Type> GetAllTypesInNamespace(string Namespace)
		{
			var FoundTypes = new List<Type>();
			// A blank namespace returns an empty list instead of matching types that have no
			// namespace.
			if (string.IsNullOrWhiteSpace(Namespace))
				return FoundTypes;
			// Check loaded assemblies
			var AppAssemblies = AppDomain.CurrentDomain.GetAssemblies();
			foreach (var a in AppAssemblies)
			{
				try
				{
					// Note: GetExportedTypes returns only public types, GetTypes returns all!
					var LocalTypes = a.GetTypes();
					foreach (var t in LocalTypes)
						if (Namespace.Equals(t.Namespace, StringComparison.Ordinal))
							FoundTypes.Add(t);
				}
				catch (System.Reflection.ReflectionTypeLoadException)
				{ }
			}
			return FoundTypes;
		}
	}
}
