/*
 * Singleton behaviour holding one tracking mode from sendingSettings; it starts as Track, the
 * enum's first member.
 */
using Game.Common;
using UnityEngine;

namespace Game.Settings
{
    public sealed class ElsarexCustomAnalytics : SingletonBehaviour<ElsarexCustomAnalytics>
    {
        public enum sendingSettings
        {
            Track,
            TrackOffline,
            NoTracking,
        }

        private sendingSettings tracking;
        public sendingSettings Tracking { get { return this.tracking; } }
    }
}
