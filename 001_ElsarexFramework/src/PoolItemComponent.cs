using UnityEngine;

namespace Elsarex.Framework
{
	public abstract class PoolItemComponent : MonoCached, IPoolItem
	{
		public abstract void IPoolEvent(PoolEvent poolEvent);
	}
}
