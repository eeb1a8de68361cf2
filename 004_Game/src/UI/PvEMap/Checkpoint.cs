/*
 * Map checkpoint exposing a Text label; requires a map Button.
 */
using Elsarex.Framework;
using UnityEngine;
using UnityEngine.UI;

namespace UI.PvEMap
{
    [RequireComponent(typeof(Button))]
    public sealed class Checkpoint : MonoCached
    {
        public Text text;
    }
}
