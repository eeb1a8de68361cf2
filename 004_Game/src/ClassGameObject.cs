/*
 * Exposes a HeroClass value, serialized and set in the inspector, through a read-only property.
 */
using UnityEngine;

using Game.Common;

using Match3.Common;

public class ClassGameObject : MonoBehaviour
{
	[SerializeField]
	protected HeroClass @class;

	public HeroClass Class
	{
		get
		{
			return @class;
		}
	}
}
