/*
 * Runs the given action on the current session only when that session is a GameOnlinePvP, and
 * returns true. It logs a warning and returns false if the action is null or another mode is
 * active.
 */
namespace Game.Battle
{
    using Protocol.PvP;
    using System;


    using Local;

    using Match3.Events;
    using Match3.Field;
    using Match3.Game;
    using Match3.Runes;

    using UnityEngine;

    public static class GameOnlineUtils
    {
	    public static bool InvokeActionForGameOnlineIfExists(Action<GameOnlinePvP> action)
	    {
		    if (action == null)
		    {
			    Debug.LogWarning("Try invoke method for GameOnline error. Action is NULL");
			    return false;
		    }

		    if (Session.Instance is GameOnlinePvP)
		    {
			    action((Session.Instance as GameOnlinePvP));
			    return true;
		    }
		    Debug.LogWarning("Try invoke method for GameOnline error. Not PvP mode now.");
		    return false;
	    }
    }
}
