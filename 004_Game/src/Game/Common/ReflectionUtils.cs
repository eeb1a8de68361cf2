/*
 * Extension helpers that read and write fields and call methods by name, including non-public
 * instance members. Each lookup walks from the runtime type up through base types, stopping before
 * object. A null object or a missing member returns null or does nothing rather than throwing.
 */
using System;
using System.Reflection;

namespace Game.Common
{
	public static class ReflectionUtils
	{
		public static object GetFieldValue(this object obj, string field)
		{
			if(obj == null)
			{
				return null;	
			}
            
			var fieldInfo = GetFieldInfo(field, obj.GetType());
			if(fieldInfo == null)
			{
				return null;
			}
            
			return fieldInfo.GetValue(obj);
		}

		public static void SetFieldValue(this object obj, string field, object value)
		{
			if(obj == null)
			{
				return;	
			}
            
			var fieldInfo = GetFieldInfo(field, obj.GetType());
			if(fieldInfo != null)
			{
				fieldInfo.SetValue(obj, value);
			}
		}

		public static object ExecuteMethod(this object obj, string method, params object[] args)
		{
			if(obj == null)
			{
				return null;	
			}
			MethodInfo methodInfo = null;
			// The most derived type that declares the name wins. GetMethod throws
			// AmbiguousMatchException when that type has overloads of the name.
			for(Type type = obj.GetType(); type != typeof(object) && methodInfo == null; type = type.BaseType)
			{
				methodInfo = type.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			}
			
			if(methodInfo != null)
			{
				try
				{
					return methodInfo.Invoke(obj, args);
				}
				catch (Exception ex)
				{
					// Any failure inside the invoked method is rewrapped. The message carries the
					// inner stack trace, and the original exception stays as InnerException.
					throw new Exception(string.Format("ReflectionUtils.ExecuteMethod(\"{0}\", \"{1}\") Error: {2}", obj, method, ex.StackTrace), ex);
				}
			}
			
			return null;
		}
		
		private static FieldInfo GetFieldInfo(string field, Type type)
		{
			if(type == null)
			{
				return null;	
			}
			
			FieldInfo fieldInfo = null;
			// The type advances after every lookup, so the loop ends at the first declaring type
			// or when it reaches object.
			for(; type != typeof(object) && fieldInfo == null;)
			{
				fieldInfo = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				type = type.BaseType;
			}
            
			return fieldInfo;
		}
	}
}
