using System;
using System.Reflection;

namespace Game.Common
{
	/// <summary>
	/// Класс для работы в ручную (через фабрики)
	/// Для поиска и регистрации экземпляра в мультитоне
	/// </summary>
	public class MultitonBehaviourUtils
	{
		#region public const field
		/// <summary>
		/// тип мультитона, функция проводит проверку если объект не наследуется от мультитона будет вызвана ошибка..
		/// </summary>
		public const string MULTITON_TYPE = "MultitonBehaviour";
		/// <summary>
		/// Метод для того чтобы можно было зарегистрировать мультитон..
		/// </summary>
		public const string MULTITON_REGISTER_METHOD = "AddSelf";
		/// <summary>
		/// Метод static..
		/// </summary>
		public const string MULTITON_GETINSTANCE_METHOD = "GetInstance";
		/// <summary>
		/// Метод static..
		/// </summary>
		public const string MULTITON_CLEAR_METHOD = "Clear";
		/// <summary>
		/// Атрибуты для поиска где и какие методы использовать..
		/// </summary>
		public const BindingFlags SEARCH_FLAGS = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
		#endregion

		#region static methods
		/// <summary>
		/// Поиск Базового наследования мультитона..
		/// </summary>
		/// <param name="inheritType"></param>
		public static Type MultitonBaseFinder(Type inheritType)
		{
			var type = inheritType;
			while (type != null && !type.Name.Contains(MULTITON_TYPE) && type != typeof(object))
				type = type.BaseType;

			if (type == null || !type.Name.Contains(MULTITON_TYPE))
				throw new Exception("Покытка получить Base multiton не у мультитона");
			
			return type;
		}

		/// <summary>
		/// Регистрация мультитона.. Instance должен быть типа Мультитона.
		/// </summary>
		/// <param name="multiton"></param>
		public static void RegieterMulitone(object multiton)
		{
			if(multiton != null)
			{
				var instance = multiton as IInitialization;
				instance.Initialize();
			}
		}

		/// <summary>
		/// Получение элемента через статический метод GetInstance мультитона..
		/// </summary>
		/// <param name="id">id для получения</param>
		/// <param name="inheritType"> Тип класса в котором вызывается данный метод..</param>
		public static object GetMultitonById(object id, Type inheritType)
		{
			//Тип Base в котором лежит - Статическая фабрика Мульилтона до уровня object
			var multitonType = MultitonBaseFinder(inheritType);
			//Вызов метода GetInstance..
			var method = multitonType.GetMethod(MULTITON_GETINSTANCE_METHOD, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
			object result = method.Invoke(null, new[] {id});
			return result;
		}
		#endregion
	}
}
