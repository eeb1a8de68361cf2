/*
 * Shows how much the local player's result has changed since the last PvP event. It refreshes on
 * Awake with unknown place and result and again on every EventsController update, subtracting
 * EventsController's stored last-event result from the current one.
 */
namespace GameEvent
{
    using UnityEngine;
    using UnityEngine.UI;

    public class PvpPveEventInfoBlock : MonoBehaviour
    {
        [SerializeField]
        private Text resultCountText;

        private void Awake()
        {
            EventsController.Instance.EventActualInfoUpdated -= OnEventActualInfoUpdated;
            EventsController.Instance.EventActualInfoUpdated += OnEventActualInfoUpdated;

            Refresh();
        }

        private void OnDestroy()
        {
            if (EventsController.Instance != null)
                EventsController.Instance.EventActualInfoUpdated -= OnEventActualInfoUpdated;
        }

        private void OnEventActualInfoUpdated(EventActualInfo actualInfo)
        {
            if (actualInfo != null)
            {
                Refresh(actualInfo.Place, actualInfo.Scores);
            }
        }

        private void Refresh(long place = -1, long result = -1)
        {
            var currentPlayerGloryInfo = PlayerRatingInfo.FromLocalPlayer(place, result);
            var originGlory = EventsController.Instance.PlayerResultInLastPvpEvent;
            // long.MinValue on either side means unknown and gives -2, which NumberToString shows
            // as "--". Example: 150 now and 120 before shows 30.
            long resultGloryCount =  currentPlayerGloryInfo.Result == long.MinValue || originGlory == long.MinValue ? -2 : currentPlayerGloryInfo.Result - originGlory;

            if (resultCountText)
            {
                resultCountText.text = NumberToString(resultGloryCount);
            }
        }

        public string NumberToString(long number)
        {
            return number > -1L ? number.ToString() : "--";
        }
    }
}
