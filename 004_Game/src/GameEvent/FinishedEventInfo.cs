/*
 * Stores one finished event's outcome for a player: event id, reward status, place, scores and
 * rewards. The constructor sets every value once, and the private setters keep outside code from
 * changing them. IsRewardAchived is worked out from Status rather than stored.
 */
using System.Collections.Generic;

using Protocol.Common;

using Local;

namespace GameEvent
{
    /// <summary>
    /// Finished event information.
    /// </summary>
    public class FinishedEventInfo
    {
        /// <summary>
        /// Nothing is checked here, so a place outside 1 to N or a null reward sequence is kept as
        /// given.
        /// </summary>
        public FinishedEventInfo( int newEventId,  EventReward.StatusType rewardStatus, long newPlace, long newScores, IEnumerable<Reward> newRewards )
        {
            this.EventId = newEventId;
            this.Status = rewardStatus;
            this.Place = newPlace;
            this.Scores = newScores;
            // Stores the sequence reference itself, so a lazy sequence is enumerated again on each
            // read.
            this.Rewards = newRewards;
        }

        // Event id
        public int EventId
        {
            get;
            private set;
        }

        // Reward status
        public EventReward.StatusType Status
        {
            get;
            private set;
        }

        // Place which lies player from 1 to N
        public long Place
        {
            get;
            private set;
        }

        // Scores
        public long Scores
        {
            get;
            private set;
        }

        // Is reward achived
        public bool IsRewardAchived
        {
            get
            {
                // Only YouGetReward gives true; any other status gives false.
                return (Status == EventReward.StatusType.YouGetReward);
            }
        }

        // Current event rewards
        public IEnumerable<Reward> Rewards 
        { 
            get; 
            private set; 
        }
    }
}
