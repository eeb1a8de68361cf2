/*
 * Base class whose constructor makes the newest instance the static Instance. The override hook
 * receives the previous instance first.
 */
namespace Game.Common
{
	public abstract class SingletonBehaviour<Type> where Type : class
	{
		public SingletonBehaviour()
		{
			// This runs before Instance is replaced and before the derived constructor body.
			OnCreateNewSingleton(Instance);
			Instance = this as Type;
		}

		public static Type Instance { get; protected set; }

		public static void Destroy(Type instance)
		{
			if (instance == Instance)
			{
				Instance = null;
			}
		}

		protected virtual void OnCreateNewSingleton(Type oldInstance)
		{
		}
	}
}
