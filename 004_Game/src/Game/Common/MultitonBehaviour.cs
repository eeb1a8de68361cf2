using System;
using System.Collections.Generic;
using System.Reflection;

namespace Game.Common
{
	[AttributeUsage(AttributeTargets.Field)]
	public class MultitoneIdAttribute : Attribute
	{

	}

	/// <summary>
	/// Example 1
	/// [MultitonBehaviour] Класс который наследуется будет использовать не SingletonBehaviour, а MultitonBehaviour
	/// [MultitoneId] Ключ по которому хранятся экземпляры мультитона, можно использовать любой тип (Int, Int64, Float, etc..), кроме указателя..
	/// </summary>
	public abstract class MultitonBehaviour<Key, Type> : IInitialization, IMultitonBehaviour where Type : MultitonBehaviour<Key, Type>
	{
		#region private fields
		/// <summary>
		/// хранение всех экземпляров класса,
		/// не рекомендуется хранить Singlton и Multiton в одном классе, так как нарушается SRP и будет сложнее с поддержкой..
		/// </summary>
		private static readonly Dictionary<Key, Type> instances = new Dictionary<Key, Type>();
		#endregion

		#region static interface
		public static Type GetInstance(Key key)
		{
			//Если вернет NULL - обратиться по id на прямую не смогут.. :)
			if(key == null || !instances.ContainsKey(key))
				return null;

			return instances[key];
		}

		public static int Count
		{
			get { return instances.Count; }
		}

		public static void ForEach(Action<Type> action)
		{
			if (action == null || instances == null || instances.Count < 1)
				return;

			foreach (var curent in instances)
				if (curent.Value != null)
					action(curent.Value);
		}

		public static void ForEach(Action<Key, Type> action)
		{
			if (action == null || instances == null || instances.Count < 1)
				return;

			foreach (var curent in instances)
				if (curent.Value != null)
					action(curent.Key, curent.Value);
		}

		public static IEnumerable<Type> AllInstances
		{
			get
			{
				if (instances == null || instances.Count < 1)
					yield break;
				foreach (var item in instances)
				{
					if (item.Value != null)
					{
						yield return item.Value;
					}
				}
			}
		}

		public static IEnumerable<KeyValuePair<Key, Type>> AllPairs
		{
			get
			{
				if (instances == null || instances.Count < 1)
					yield break;
				foreach (var item in instances)
				{
					if (item.Value != null)
					{
						yield return item;
					}
				}
			}
		}
		#endregion

		#region static methods for register
		/// <summary>
		/// Ключ не может быть null!! Защита от ошибок программиста.
		/// </summary>
		public static bool Add(Key key, Type instance)
		{
			if(instance == null || instances.ContainsKey(key))
				return false;

			instances.Add(key, instance);

			return true;
		}

		/// <summary>
		/// Сделано возвращение true/false чтобы было понятно результат операции..
		/// </summary>
		public static bool Add(Type instance)
		{
			return instance == null ? false : instance.AddSelf();
		}

		public static bool Remove(Key key)
		{
			if (instances == null || !instances.ContainsKey(key))
				return false;

			instances.Remove(key);

			return true;
		}

		public static bool Remove(Type instance)
		{
			if (instances == null || instances.Count < 1)
				return false;

			foreach (var curent in instances)
				if (curent.Value == instance)
				{
					instances.Remove(curent.Key);

					return true;
				}

			return false;
		}

		/// <summary>
		/// Очистить весь мультитон одной командой..
		/// </summary>
		public static void Clear()
		{
			if (instances == null || instances.Count < 1)
				return;

			instances.Clear();
		}
		#endregion

		#region IInitialization
		/// <summary>
		/// Регистрация экземпляра
		/// </summary>
		void IInitialization.Initialize()
		{
			AddSelf();
		}
		#endregion

		#region private logic
		/// <summary>
		/// Автоматический поиск поля - (только первое) которое должно обеспечивать уникальность (передача параметра Key в instances)
		/// Используется атрибут поля - MultitoneIdAttribute, для того чтобы сказать библиотеке какой элемент должен быть использован как Key в instances
		/// 
		/// Пример:
		/// [MultitoneId] 
		/// public float Id; // ключем по которому менеджер хранит вычисленный экземпляр класса
		/// или
		/// [MultitoneId]
		/// public int Id2; // исползует int вместо float
		/// или
		/// [MultitoneId]
		/// public string Id3;
		/// 
		/// В базовом классе оно так же может быть уникальным..
		/// </summary>
		private bool AddSelf()
		{
			var type = GetType();

			while (type != typeof(object) && type != null)
			{
				var fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				foreach (var field in fields)
				{
					var attributes = field.GetCustomAttributes(true);
					foreach (var attr in attributes)
					{
						if (attr.GetType() == typeof (MultitoneIdAttribute))
						{
							return MultitonBehaviour<Key, Type>.Add((Key)field.GetValue(this), (Type)(IMultitonBehaviour)this);
						}
					}
				}

				type = type.BaseType;
			}

			return false;
		}
		#endregion
	}
}
