using System;

using UnityEngine;
using UnityEngine.UI;

namespace GameEvent
{
    /// <summary>
    /// Information for the rating
    /// </summary>
    public class RatingInfo
    {
        // All that stuff is required to determine if rating we have now is actual - every 5 minutes we should request rating again
		private readonly float EVENT_RATING_LIFETIME = 300f;
        private DateTime updateTimeStamp = new DateTime();

        // Gets if this rating is actual
        public bool IsActual
        {
            get
            {
                return ((DateTime.UtcNow - this.updateTimeStamp).TotalSeconds < this.EVENT_RATING_LIFETIME);
            }
        }

        /// <summary>
        /// ID of the event
        /// </summary>
        public int EventId
        {
            get;
            set;
        }

        /// <summary>
        /// received rating positions
        /// </summary>
        private PlayerRatingInfo[] rating;
        public PlayerRatingInfo[] Rating
        {
            get
            {
                return this.rating;
            }

            set
            {
                this.updateTimeStamp = System.DateTime.UtcNow;
                this.rating = value;
            }
        }
    }
}
