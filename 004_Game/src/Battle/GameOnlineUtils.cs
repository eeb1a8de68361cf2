/*
 * Runs an action on the current game only when Game.Instance is a GameOnlinePvP and then returns
 * true; a null action, or any other game mode, logs a warning and returns false.
 */
using System;

namespace Battle
{
    public static class GameOnlineUtils
    {
        public static bool InvokeActionForGameOnlineIfExists(Action<GameOnlinePvP> action)
        {
            if (action == null)
            {
                Match3.Debug.LogWarning("Try invoke method for GameOnline error. Action is NULL");
                return false;
            }
            if (Game.Instance is GameOnlinePvP)
            {
                action(Game.Instance as GameOnlinePvP);
                return true;
            }
            Match3.Debug.LogWarning(
                "Try invoke method for GameOnline error. Not PvP mode now.");
            return false;
        }
    }
}
