/*
 * Reads and writes instance fields and calls instance methods by name, public or not. The search
 * covers the object's type and then each base type, up to but not including object. Each member
 * returns null or does nothing when the object is null or no match is found.
 */
using System;
using System.Reflection;

namespace Match3.Game.Utils
{
    public static class ReflectionUtils
    {
        public static object GetFieldValue(object obj, string field)
        {
            if (obj == null) return null;

            FieldInfo info = GetFieldInfo(field, obj.GetType());

            if (info == null) return null;

            return info.GetValue(obj);
        }
        public static void SetFieldValue(object obj, string field, object value)
        {
            if (obj == null) return;

            FieldInfo info = GetFieldInfo(field, obj.GetType());

            if (info == null) return;

            info.SetValue(obj,value);
        }
        public static object ExecuteMethod(object obj, string method, params object[] args)
        {
            if (obj == null) return null;

            MethodInfo info = null;

            for (Type type = obj.GetType(); type != typeof(object) && info == null; type = type.BaseType)
            {
                info = type.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }

            if (info != null)
            {
                try
                {
                    // Exceptions from the invoked method are logged with their stack trace and
                    // turned into null. A null result can therefore mean a missing method, a void
                    // method or a failure.
                    return info.Invoke(obj, args);
                }
                catch(Exception exception)
                {
                    Debug.LogErrorF("ReflectionUtils.ExecuteMethod(\"{0}\", \"{1}\") Error: {2}",obj, method, exception.StackTrace);

                    return null;
                }
            }
            else return null;
        }

        private static FieldInfo GetFieldInfo(string field, Type type)
        {
            if (type == null) return null;

            FieldInfo info = null;

            // Private fields of a base type are not visible through the derived type, so each
            // level is searched separately, and the first level that declares the name wins.
            for (; type != typeof(object) && info == null; type = type.BaseType)
            {
                info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }

            return info;
        }
    }
}
