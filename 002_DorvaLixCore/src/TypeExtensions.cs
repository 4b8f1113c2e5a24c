using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;

namespace DorvaLix.Core
{
	/// <summary>
	/// Description: Metadata extensions used for ORM (Object Relational Mapping)
	/// </summary>
	public static class TypeExtensions
	{
		/// <summary>
		/// Returns the actual system object type, searching all loaded assemblies if needed
		/// </summary>
		/// <param name="TypeName"></param>
		/// <returns></returns>
		public static Type GetTypeFromAssembly(string TypeName)
		{
			// Type.GetType searches only the calling assembly and mscorlib for names that are not
			// assembly-qualified, so loaded assemblies are searched next. This returns null on
			// failure, unlike RuntimeHelper.GetRuntimeType.
			var AssemblyType = Type.GetType(TypeName);
			if (AssemblyType != null)
				return AssemblyType;
			// Look through the entire current App Domain looking for a type
			var AppAssemblies = AppDomain.CurrentDomain.GetAssemblies();
			foreach (var a in AppAssemblies)
			{
				AssemblyType = a.GetType(TypeName);
				if (AssemblyType != null)
					return AssemblyType;
			}
			return null;
		}

		/// <summary>
		/// Returns a list of properties, bound by an attribute type if passed in.
		/// </summary>
		/// <returns></returns>
		public static List<PropertyInfo> GetProperties(this Type objectType, Type[] attributesToCheckFor = null,
			BindingFlags flags = BindingFlags.Public | BindingFlags.Instance)
		{
			var ListOfPropertyInfos = new List<PropertyInfo>();
			// Write-only properties are excluded. When attribute types are given, a property is
			// kept if it carries any one of them.
			var allProperties = objectType.GetProperties(flags).Where(p => p.CanRead);
			foreach (var property in allProperties)
			{
				if (attributesToCheckFor == null)
					ListOfPropertyInfos.Add(property);
				else
					foreach (var attr in attributesToCheckFor)
						if (property.GetCustomAttribute(attr, true) != null)
						{
							ListOfPropertyInfos.Add(property);
							break;
						}
			}
			return ListOfPropertyInfos;
		}

		public static PropertyInfo GetNestedProperty(Type baseType, string propertyName)
		{
			// Guard
			if ((baseType == null) || (string.IsNullOrWhiteSpace(propertyName)))
				return null;

			// deconstruct nested:
			var props = propertyName.Split(new char[] { '.' });
			// walk it
			var type = baseType;
			// Each path segment except the last must be a property declared directly on the
			// current type. Inherited properties are not found, so a.b fails when a is inherited.
			for (int i = 0; i < props.Length - 1; i++)
			{
				var thisDeclaredProperty = type.GetTypeInfo().GetDeclaredProperty(props[i]);
				if (thisDeclaredProperty == null)
					return null; // failed
				type = thisDeclaredProperty.PropertyType;
			}
			return type.GetTypeInfo().GetDeclaredProperty(props[props.Length - 1]);
		}

		/// <summary>
		/// Copies all assigned, publically assignable properties from a source object to a destination object.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="source"></param>
		/// <param name="dest"></param>
		/// <param name="publicPropertiesOnly">If set to false, it will copy all assignable properties</param>
		public static void ShallowCopyTo<T>(this T source, T dest, bool publicPropertiesOnly = true)
		{
			// The runtime type of source is used, so dest must have the same type or a subtype.
			// With publicPropertiesOnly false, non-public and static properties are copied too.
			foreach (var pi in source.GetType().GetRuntimeProperties())
				if (pi.CanRead && pi.CanWrite)
					if (!publicPropertiesOnly || (pi.SetMethod.IsPublic && pi.GetMethod.IsPublic))
						pi.SetValue(dest, pi.GetValue(source));
		}
	}
}
