/*
 * Clone copies this object's GameObject and returns the copy's component as T.
 */
using UnityEngine;

namespace Elsarex.Framework
{
	public class MonoCachedGeneric<T> : MonoCached where T : MonoCached
	{
		public virtual T Clone()
		{
			return (T)(Object)Instantiate(this);
		}
	}
}
