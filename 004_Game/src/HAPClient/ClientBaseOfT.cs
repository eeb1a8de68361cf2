/*
 * Gives each subclass T one shared instance, made on first read of Instance as a GameObject named
 * after T and kept across scene loads.
 */
using UnityEngine;


namespace HAPClient
{
	public abstract class ClientBase<T> : ClientBase where T : ClientBase<T>
	{
        protected ClientBase() { }
        static ClientBase() { }

        private static T instance = null;
        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    // AddComponent needs T to be a component, so the class owns its own host
                    // object.
                    instance = new GameObject(typeof(T).Name).AddComponent<T>();

                    DontDestroyOnLoad(instance.gameObject);
                }

                return instance;
            }
        }
	}
}
