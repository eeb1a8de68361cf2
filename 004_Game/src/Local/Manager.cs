/*
 * Maps Local objects to JSON and back by reflection over their fields, the same way the settings
 * loader reads Game.Settings: every instance field of the class and its bases is written under its
 * own name or its [FieldName]; [Ignore] fields, compiler-made backing fields and delegates are
 * skipped. A settings object (a class marked [BaseInfo]) is written as the value of its
 * [MultitoneId] field and read back from its multiton by that id. A collection field takes its
 * element type from [GenericCollection]. After reading, a local object whose IBaseOwner.BaseObject
 * is missing becomes null; then the callback gets the object read, and every IInitialization read
 * is initialized, inner objects first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using Game.Settings;
using MiniJSON;

namespace Local
{
	public static class Manager
	{
		private const BindingFlags FIELDS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		public static string Serialize(object obj)
		{
			return Json.Serialize(ToJson(obj, new List<object>()));
		}

		public static T Deserialize<T>(string json, Action<T> onLoaded = null)
		{
			var result = Deserialize(json, typeof(T), onLoaded == null ? null : (Action<object>)(obj => onLoaded((T)obj)));
			return result is T ? (T)result : default(T);
		}

		/// <summary>
		/// Reads the text into an object of the given type; null when the text is empty or not JSON.
		/// onLoaded gets the object once it is read and before the objects read are initialized, so
		/// their Initialize can reach it (a profile read into PlayerProgress.Instance).
		/// </summary>
		public static object Deserialize(string json, Type type, Action<object> onLoaded)
		{
			if (string.IsNullOrEmpty(json))
			{
				return null;
			}

			var initializations = new List<IInitialization>();
			var result = FromJson(Json.Deserialize(json), type, null, initializations);
			if (result != null && onLoaded != null)
			{
				onLoaded(result);
			}

			foreach (var initialization in initializations)
			{
				initialization.Initialize();
			}
			return result;
		}

		public static string SerializeProfile(PlayerProgress player)
		{
			return Serialize(player);
		}

		public static void SaveProfile(PlayerProgress player)
		{
			ManagerCaller.Instance.SaveProfile(SerializeProfile(player));
		}

		public static HeroProgress DeserializeHero(Elsarex.Net.Protocol.HeroData data)
		{
			var settings = HeroSettings.GetInstance(data.id);
			return settings == null ? null : new HeroProgress(settings, data.exp, data.level, new ItemProgress[settings.Inventory != null ? settings.Inventory.Length : 0]);
		}

		private static object ToJson(object value, List<object> path)
		{
			if (value == null)
			{
				return null;
			}

			var type = value.GetType();
			if (value is string || value is bool || type.IsPrimitive || value is decimal)
			{
				return value;
			}
			if (type.IsEnum)
			{
				return value.ToString();
			}
			if (value is DateTime)
			{
				return ((DateTime)value).ToString("o", CultureInfo.InvariantCulture);
			}
			if (IsBaseInfo(type))
			{
				return GetMultitoneIdField(type).GetValue(value);
			}

			// An object met again on the way down (a back link to an owner) is written as null.
			foreach (var item in path)
			{
				if (ReferenceEquals(item, value))
				{
					return null;
				}
			}

			path.Add(value);
			try
			{
				if (value is IDictionary)
				{
					var dictionary = new Dictionary<string, object>();
					foreach (DictionaryEntry entry in (IDictionary)value)
					{
						dictionary[Convert.ToString(entry.Key, CultureInfo.InvariantCulture)] = ToJson(entry.Value, path);
					}
					return dictionary;
				}

				if (value is IEnumerable)
				{
					var list = new List<object>();
					foreach (var item in (IEnumerable)value)
					{
						list.Add(ToJson(item, path));
					}
					return list;
				}

				var result = new Dictionary<string, object>();
				foreach (var field in GetFields(type))
				{
					var name = GetName(field);
					if (!result.ContainsKey(name))
					{
						result.Add(name, ToJson(field.GetValue(value), path));
					}
				}
				return result;
			}
			finally
			{
				path.RemoveAt(path.Count - 1);
			}
		}

		private static object FromJson(object json, Type type, Type elementType, List<IInitialization> initializations)
		{
			if (json == null)
			{
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			}
			if (type == typeof(object))
			{
				return json;
			}
			if (type == typeof(string))
			{
				return Convert.ToString(json, CultureInfo.InvariantCulture);
			}
			if (type.IsEnum)
			{
				return json is string ? Enum.Parse(type, (string)json, true) : Enum.ToObject(type, Convert.ToInt64(json));
			}
			if (type == typeof(DateTime))
			{
				return DateTime.Parse(Convert.ToString(json, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
			}
			if (type.IsPrimitive || type == typeof(decimal))
			{
				return Convert.ChangeType(json, type, CultureInfo.InvariantCulture);
			}
			if (IsBaseInfo(type))
			{
				var id = Convert.ChangeType(json, GetMultitoneIdField(type).FieldType, CultureInfo.InvariantCulture);
				return MultitonBehaviourUtils.GetMultitonById(id, type);
			}

			var list = json as IList;
			if (type.IsArray && list != null)
			{
				var array = Array.CreateInstance(type.GetElementType(), list.Count);
				for (int i = 0; i < list.Count; i++)
				{
					array.SetValue(FromJson(list[i], type.GetElementType(), null, initializations), i);
				}
				return array;
			}

			var dictionary = json as Dictionary<string, object>;
			if (typeof(IDictionary).IsAssignableFrom(type) && type.IsGenericType && dictionary != null)
			{
				var arguments = type.GetGenericArguments();
				var result = (IDictionary)Activator.CreateInstance(type, true);
				foreach (var pair in dictionary)
				{
					result[FromJson(pair.Key, arguments[0], null, initializations)] = FromJson(pair.Value, arguments[1], null, initializations);
				}
				return result;
			}

			if (typeof(IEnumerable).IsAssignableFrom(type) && list != null)
			{
				elementType = elementType ?? (type.IsGenericType ? type.GetGenericArguments()[0] : typeof(object));
				var result = Activator.CreateInstance(type, true);
				var add = type.GetMethod("Add", new[] { elementType });
				foreach (var item in list)
				{
					add.Invoke(result, new[] { FromJson(item, elementType, null, initializations) });
				}
				return result;
			}

			if (dictionary == null)
			{
				return null;
			}

			var obj = Activator.CreateInstance(type, true);
			foreach (var field in GetFields(type))
			{
				object value;
				if (dictionary.TryGetValue(GetName(field), out value))
				{
					var collection = GetAttribute<Local.GenericCollectionAttribute>(field);
					var settingsCollection = GetAttribute<Game.Settings.GenericCollectionAttribute>(field);
					var itemType = collection != null ? collection.ElementType : settingsCollection != null ? settingsCollection.ElementType : null;
					field.SetValue(obj, FromJson(value, field.FieldType, itemType, initializations));
				}
			}

			if (obj is IBaseOwner && (obj as IBaseOwner).BaseObject == null)
			{
				return null;
			}

			if (obj is IInitialization)
			{
				initializations.Add(obj as IInitialization);
			}
			return obj;
		}

		private static IEnumerable<FieldInfo> GetFields(Type type)
		{
			for (var current = type; current != null && current != typeof(object); current = current.BaseType)
			{
				foreach (var field in current.GetFields(FIELDS))
				{
					if (GetAttribute<Local.IgnoreAttribute>(field) == null
						&& GetAttribute<Game.Settings.IgnoreAttribute>(field) == null
						&& GetAttribute<CompilerGeneratedAttribute>(field) == null
						&& !typeof(Delegate).IsAssignableFrom(field.FieldType))
					{
						yield return field;
					}
				}
			}
		}

		private static string GetName(FieldInfo field)
		{
			var name = GetAttribute<Local.FieldNameAttribute>(field);
			var settingsName = GetAttribute<Game.Settings.FieldNameAttribute>(field);
			return name != null ? name.FieldName : settingsName != null ? settingsName.FieldName : field.Name;
		}

		private static bool IsBaseInfo(Type type)
		{
			for (var current = type; current != null; current = current.BaseType)
			{
				if (current.IsDefined(typeof(Local.BaseInfoAttribute), false) || current.IsDefined(typeof(Game.Settings.BaseInfoAttribute), false))
				{
					return true;
				}
			}
			return false;
		}

		private static FieldInfo GetMultitoneIdField(Type type)
		{
			for (var current = type; current != null; current = current.BaseType)
			{
				foreach (var field in current.GetFields(FIELDS))
				{
					if (GetAttribute<MultitoneIdAttribute>(field) != null)
					{
						return field;
					}
				}
			}
			throw new ArgumentException(type + " has no [MultitoneId] field");
		}

		private static T GetAttribute<T>(FieldInfo field) where T : Attribute
		{
			return (T)Attribute.GetCustomAttribute(field, typeof(T), false);
		}
	}
}
