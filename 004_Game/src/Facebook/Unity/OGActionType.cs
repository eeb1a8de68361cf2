/*
 * Three action types, with SEND as the default zero value.
 */
using System;

namespace Facebook.Unity
{
    /// <summary>
    /// Action type.
    /// </summary>
    public enum OGActionType
    {
        SEND,

        ASKFOR,

        TURN
    }
}
