/*
 * PoolManager creates pooled instances over several frames and broadcasts pool commands.
 * InstantiateAll queues Instantiator jobs, and a MonoProxyUpdate calls UpdateQueue each frame
 * through MonoProxyListener. UpdateQueue advances only the head job until it finishes and disables
 * the proxy once the queue is empty. ClearAll sends Command.ClearAll to every subscribed pool, and
 * PoolContainer<T> keeps deactivated instances under poolContainer for reuse.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

using UnityEngine;
using Object = UnityEngine.Object;

namespace Elsarex.Framework
{
	public static class PoolManager
	{
		/// <summary>
		/// The proxy's transform, which also serves as the parent for pooled items; its null check
		/// in BuildPoolContainer builds the proxy once.
		/// </summary>
		static Transform poolContainer;
		static MonoProxyUpdate poolMonoProxy;
		
		public static void SubscribePool(ISubscriberDataOnly<Command> subscriber)
		{
			publisher.Add(subscriber);
		}

		public static void UnSubscribePool(object subscriber)
		{
			publisher.Remove(subscriber);
		}

		public static void ClearAll()
		{
			publisher.Send(Command.ClearAll);
		}
		
		/// <summary>
		/// Resources.LoadAll runs now, with one job per path; cloning starts on later frames.
		/// </summary>
		public static void InstantiateAll<T, E>(string[] path, ISubscriber<InstantiateResult, E> subscriber, E eventId)
		where T : PoolItem
		{
			BuildPoolContainer();
			
			for (int i = 0, n = path.Length; i < n; i++)
			{
				Instantiator instanceator = new Instantiator();
				instanceator.LoadAll<T, E>(path[i], subscriber, eventId);
				instanceatorQueue.Enqueue(instanceator);
			}
		}

		public static void InstantiateAll<E>(PoolItem[] prefabArray, ISubscriber<InstantiateResult, E> subscriber, E eventId)
		{
			BuildPoolContainer();

			Instantiator instanceator = new Instantiator ();
			instanceator.InstantiatePrefab<E>(prefabArray, subscriber, eventId);
			instanceatorQueue.Enqueue(instanceator);
		}

		static void BuildPoolContainer()
		{
			if (poolContainer == null)
			{
				poolMonoProxy = MonoProxyUpdate.Build(new MonoProxyListener());
				poolMonoProxy.gameObject.name = typeof(PoolManager).ToString();
				poolContainer = poolMonoProxy.transform;
			}

			// Re-enabled on every call because UpdateQueue disables the proxy once the queue
			// drains.
			poolMonoProxy.enabled = true;
		}

		static void UpdateQueue()
		{
			if (instanceatorQueue.Count > 0)
			{
				// Only the head job runs each frame, so jobs finish in the order they were queued.
				Instantiator instanceator = instanceatorQueue.Peek();
				if (instanceator.Update())
				{
					instanceatorQueue.Dequeue();
				}
			}
			else
			{
				poolMonoProxy.enabled = false;
			}
		}
		
		static PublisherMass<Command> publisher = new PublisherMass<Command>();
		static Queue<Instantiator> instanceatorQueue = new Queue<Instantiator>();

		public enum Command
		{
			ClearAll,
		}

		public struct InstantiateResult
		{
			public bool error { get; private set;}
			public string message { get; private set;}

			public InstantiateResult(bool error, string message) : this()
			{
				this.error = error;
				this.message = message;
			}
		}

		class Instantiator
		{
			List<PoolItem> instanceList = new List<PoolItem>();
			PublisherSingle<InstantiateResult> publisher = new PublisherSingle<InstantiateResult>();

			PoolItem[] poolItems;
			PoolItem activePrefab;
			/// <summary>
			/// Where a time-sliced Update resumes: the prefab index and the next buffer slot.
			/// </summary>
			int indexPrefabOffset;
			int indexBufferOffset;

			public void LoadAll<T, E>(string path, ISubscriber<InstantiateResult, E> subscriber, E eventId)
			where T : PoolItem
			{
				this.publisher.Add(subscriber, eventId);
				this.poolItems = Resources.LoadAll<T>(path);
			}

			public void InstantiatePrefab<E>(PoolItem[] prefabArray, ISubscriber<InstantiateResult, E> subscriber, E eventId)
			{
				this.publisher.Add(subscriber, eventId);
				this.poolItems = prefabArray;
			}

			/// <summary>
			/// Example: a prefab with BufferSize 10 that passes 33 ms after the fourth clone stores
			/// offsets 0 and 4 and returns false. The next frame resumes at slot 4 without calling
			/// SetPrefab again, because activePrefab is still set.
			/// </summary>
			public bool Update()
			{
				Stopwatch timer = Stopwatch.StartNew();
				// StartNew already runs the timer, so Start changes nothing.
				timer.Start();
				for (int iPrefab = this.indexPrefabOffset; iPrefab < this.poolItems.Length; iPrefab++)
				{
					PoolItem prefab = this.poolItems[iPrefab];
					if (this.activePrefab == null)
					{
						prefab.SetPrefab();
						this.activePrefab = prefab;
					}

					int n = prefab.BufferSize;
					for (int iBuffer = this.indexBufferOffset; iBuffer < n; iBuffer++)
					{
						PoolItem instance = prefab.Clone();
						instance.Acquire();
						this.instanceList.Add(instance);

						// Checked after each clone, so a call that reaches this loop clones at
						// least once before yielding.
						if (timer.ElapsedMilliseconds > 33)
						{
							this.indexPrefabOffset = iPrefab;
							this.indexBufferOffset = iBuffer + 1;
							return false;
						}
					}

					this.indexBufferOffset = 0;
					this.activePrefab = null;
				}

				// PoolReady goes out only after every buffer of every prefab in the job exists.
				for (int i = 0, n = instanceList.Count; i < n; i++)
				{
					this.instanceList[i].IPoolEvent(PoolEvent.PoolReady);
				}

				this.instanceList.Clear();
				// Dropping the list and array leaves the job unusable; UpdateQueue dequeues it
				// after this returns true.
				this.instanceList = null;
				this.poolItems = null;
				this.activePrefab = null;
				this.publisher.Send(new InstantiateResult(false, null));

				return true;
			}
		}

		class MonoProxyListener : IMonoProxyListener
		{
			#region IMonoProxyListener implementation
			void IMonoProxyListener.ProxyEvent(MonoEvent monoEvent)
			{
				UpdateQueue();
			}
			#endregion
		}

		public class PoolContainer<T> where T : PoolItem
		{
			Queue<T> pool = new Queue<T>();
			PoolItem prefab;

			public void SetPrefab(PoolItem poolItem)
			{
				this.prefab = (T)poolItem;
			}
			
			/// <summary>
			/// Items already pooled have IsAcquired set, so acquiring the same item twice does not
			/// enqueue it twice.
			/// </summary>
			public void Acquire(PoolItem poolItem)
			{
				if (poolItem.IsAcquired == false)
				{
					T item = (T)poolItem;
					item.IPoolEvent(PoolEvent.Deactivated);
					item.gameObject.SetActive(false);
					item.selfTransform.parent = poolContainer;
					pool.Enqueue(item);
				}
			}
			
			/// <summary>
			/// An empty pool clones the stored prefab and sends it PoolReady first, so a new item
			/// gets the same events as a preloaded one before Activated.
			/// </summary>
			public T Fetch(Vector3 position, Quaternion rotation, Vector3 scale)
			{
				T item;
				if (pool.Count == 0)
				{
					item = (T)this.prefab.Clone();
					item.IPoolEvent(PoolEvent.PoolReady);
				}
				else
				{
					item = pool.Dequeue();
				}

				// Detaches the item from the pool container before setting its world position,
				// rotation and local scale.
				item.selfTransform.parent = null;
				item.selfTransform.position = position;
				item.selfTransform.rotation = rotation;
				item.selfTransform.localScale = scale;
				item.IPoolEvent(PoolEvent.Activated);
				item.gameObject.SetActive(true);

				return item;
			}
			
			/// <summary>
			/// Destroys items beyond size from the front of the queue; Trim(0) empties the pool.
			/// </summary>
			public void Trim(int size)
			{
				while (pool.Count > size) {
					T item = pool.Dequeue();
					Object.Destroy(item.gameObject);
				}
			}
			
			public void Clear()
			{
				// Drops the references without destroying the pooled objects.
				pool.Clear();
				this.prefab = null;
			}
		}
	}
}
