/*
 * MonoProxyUpdate gives a plain listener object Unity's per-frame Update. Build creates a
 * GameObject named after the listener's type, and each Update calls ProxyEvent.
 */
using UnityEngine;

namespace Elsarex.Framework
{
	public class MonoProxy : MonoBehaviour
	{
		protected IMonoProxyListener proxyListener;
	}

	public class MonoProxyUpdate : MonoProxy
	{
		public static MonoProxyUpdate Build(IMonoProxyListener listener)
		{
			GameObject go = new GameObject(listener.GetType().ToString());
			MonoProxyUpdate monoProxy = go.AddComponent<MonoProxyUpdate> ();
			monoProxy.proxyListener = listener;
			return monoProxy;
		}

		void Update()
		{
			proxyListener.ProxyEvent(MonoEvent.Update);
		}
	}
}
