/*
 * Singleton behaviour holding the game field's width and height, each 6 unless the private fields
 * get other values.
 */
using Game.Common;
using UnityEngine;

namespace Game.Settings
{
    /// <summary>
    /// Game field setings
    /// </summary>
    public sealed class FieldSettings : SingletonBehaviour<FieldSettings>
    {
        private int width = 6;
        public int Width { get { return this.width; } }

        private int height = 6;
        public int Height { get { return this.height; } }
    }
}
