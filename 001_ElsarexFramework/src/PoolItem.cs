/*
 * PoolItem is the base for pooled objects. It fans each pool event out to its own handler and then
 * to every PoolItemComponent found under it, and it tracks whether it sits in a pool.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Elsarex.Framework
{
	public abstract class PoolItem : MonoCachedGeneric<PoolItem>, IPoolItem
	{
		[SerializeField]
		int bufferSize;

		List<PoolItemComponent> poolItemCompList;
		/// <summary>
		/// Stays true only on objects whose Awake has not run, and only those respond to SetPrefab.
		/// </summary>
		bool isPrefab = true;

		public bool IsAcquired { get; private set; }

		public int BufferSize
		{
			get
			{
				return this.bufferSize;
			}
		}

		public abstract void Acquire();
		protected abstract void PoolEventInternal(PoolEvent poolEvent);
		protected abstract void SetPrefabInternal();

		/// <summary>
		/// Deactivated sets IsAcquired and Activated clears it; PoolContainer.Acquire reads the
		/// flag to skip items already pooled.
		/// </summary>
		public void IPoolEvent(PoolEvent poolEvent)
		{
			switch (poolEvent)
			{
				case PoolEvent.Deactivated:
					this.IsAcquired = true;
					break;
				case PoolEvent.Activated:
					this.IsAcquired = false;
					break;
			}

			PoolEventInternal(poolEvent);
			for (int i = 0, n = poolItemCompList.Count; i < n; i++)
			{
				poolItemCompList[i].IPoolEvent(poolEvent);
			}
		}

		public void SetPrefab()
		{
			if (this.isPrefab)
			{
				SetPrefabInternal();
			}
		}

		public void AddPoolComponent(PoolItemComponent poolItemComponent)
		{
			poolItemCompList.Add(poolItemComponent);
		}

		public void RemovePoolComponent(PoolItemComponent poolItemComponent)
		{
			poolItemCompList.Remove(poolItemComponent);
		}

		protected sealed override void Awake()
		{
			base.Awake();
			this.isPrefab = false;

			// Includes inactive children. Init is sent to all of them, self first, before any
			// receives InitComplete.
			PoolItemComponent[] components = base.gameObject.GetComponentsInChildren<PoolItemComponent>(true);
			this.poolItemCompList = new List<PoolItemComponent>(components);

			PoolEventInternal(PoolEvent.Init);
			for (int i = 0, n = components.Length; i < n; i++)
			{
				poolItemCompList[i].IPoolEvent(PoolEvent.Init);
			}

			PoolEventInternal(PoolEvent.InitComplete);
			for (int i = 0, n = components.Length; i < n; i++)
			{
				poolItemCompList[i].IPoolEvent(PoolEvent.InitComplete);
			}
		}
	}
}
