/*
 * Removes its own GameObject at start whenever the current battle session is an online game.
 */
using UnityEngine;
using Elsarex.Framework;

public sealed class DestroyIfPvP : MonoBehaviour
{
	void Start()
	{
        if (SingletonBehaviour<Game.Battle.Session>.Instance is Game.Battle.GameOnline)
        {
            GameObject.Destroy(gameObject);
        }
    }
}
