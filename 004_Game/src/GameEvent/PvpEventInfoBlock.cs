/*
 * Extends the event info block: when an update for this block's event reports that the event is no
 * longer actual, the window is force-closed.
 */
namespace GameEvent
{
    public class PvpEventInfoBlock : EventInfo
    {
		protected override void UpdateEventProgress(EventActualInfo actualEventInfo)
		{
			base.UpdateEventProgress(actualEventInfo);
			if (actualEventInfo == null || actualEventInfo.EventId != this.eventId)
			{
				return;
			}
			if (!actualEventInfo.IsActual)
			{
				this.ForcedCloseWindow(true);
			}
		}
	}
}
