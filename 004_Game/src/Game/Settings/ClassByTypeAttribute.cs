/*
 * Links type strings to Effect and mechanics classes, and builds a lookup from string to class for
 * a given base type by scanning every class in every assembly loaded in the current domain.
 */
using System;
using System.Collections.Generic;

namespace Game.Settings
{
	/// <summary>
	/// Attribute for class (Effect/Mechanics) that links a type string to the class
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = true, Inherited = false)]
	public class ClassByTypeAttribute : Attribute
	{
		public ClassByTypeAttribute(string id)
		{
			type = id;
		}

		public string Type => type;

		private string type;

		public static Dictionary<string, System.Type> GetEffectInherits(System.Type baseType)
		{
			var inherits = new Dictionary<string, System.Type>();
			var assemblies = AppDomain.CurrentDomain.GetAssemblies();
			foreach (System.Reflection.Assembly assembly in assemblies)
			{
				foreach (System.Type type in assembly.GetTypes())
				{
					// IsSubclassOf excludes baseType itself, so only derived classes are
					// registered.
					if (type.IsClass && type.IsSubclassOf(baseType))
					{
						var attrs = type.GetCustomAttributes(typeof(ClassByTypeAttribute), true);
						foreach (var attr in attrs)
						{
							// Dictionary.Add throws on a repeated key, so two subclasses of one
							// base cannot share a type string; a class carrying several attributes
							// is registered once per string.
							inherits.Add(((ClassByTypeAttribute)attr).Type, type);
						}
					}
				}
			}

			return inherits;
		}
	}
}
