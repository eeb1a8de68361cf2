/*
 * Calls an action if anything is subscribed to it.
 */
using System;

public static class ActionExtensions
{
    public static void Dispatch(this Action action)
    {
        if (action != null)
        {
            action();
        }
    }
}
