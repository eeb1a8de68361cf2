using UnityEngine;
using UnityEngine.UI;

namespace GameEvent
{
    /// <summary>
    /// Information for a player rating
    /// </summary>
    public class PlayerRatingInfo
    {
        /// <summary>
        /// Player's name
        /// </summary>
        public string Name
        {
            get;
            private set;
        }

        /// <summary>
        /// Place in the rating
        /// </summary>
        public long Place
        {
            get;
            private set;
        }

        /// <summary>
        /// Grades collected by the player
        /// </summary>
        public int GradesCollected
        {
            get;
            private set;
        }

        /// <summary>
        /// Total result
        /// </summary>
        public long Result
        {
            get;
            private set;
        }

        /// <summary>
        /// determines if the info is about the the local player
        /// </summary>
        public bool IsSelf
        {
            get;
            private set;
        }

        // contructor
        public PlayerRatingInfo( string name, long place, int gradesCollected, long result, bool isSelf )
        {
            this.Name = name;
            this.Place = place;
            this.GradesCollected = gradesCollected;
            this.Result = result;
            this.IsSelf = isSelf;
        }

        /// <summary>
        /// Creates <see cref="PlayerRatingInfo"/> that represents the local player.
        /// </summary>
        public static PlayerRatingInfo FromLocalPlayer(long place = -1L, long result = -1L)
        {
            return new PlayerRatingInfo(Local.PlayerProgress.Instance.Name, place, Local.PlayerProgress.Instance.GradesCollected, result, true);
        }
    }
}
