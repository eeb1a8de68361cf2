/*
 * Fills the description label with why an event cannot be entered. Each reason flag that is set
 * contributes a localized requirement line and a localized actual-value line, taken from the event
 * settings.
 */
using UnityEngine;
using HAPClient;
using Game.Common;
using Game.Settings;
using Local;
using Localization;
using Protocol.Matchmaking;

namespace UI.DialogWindows
{
    public class EventNotAvailableDialog : SimpleWindow
    {
        [SerializeField]
        private UnityEngine.UI.Text descrLabel;

        /// <summary>
        /// Flags are checked in a fixed order: heroes, max level, level sum, rank, rarity. With
        /// Heroes and MinRank set, the label shows the two requirement lines, a blank line, then
        /// the two actual lines in the same order. With no flag set, the label holds only a single
        /// newline.
        /// </summary>
        public void SetUp(EventSettings eventInfo, EventNotAvailable.ReasonType reason)
		{
		    var req = string.Empty;
            var real = string.Empty;
		    if (reason.HasFlag(EventNotAvailable.ReasonType.Heroes))
		    {
		        req += Localizer.Instance.Localize(eventInfo.RequireHeroesLocKey) + "\n";
                real += Localizer.Instance.Localize(eventInfo.RealHeroesLocKey) + "\n";
		    }
		    if (reason.HasFlag(EventNotAvailable.ReasonType.MaxLevel))
		    {
		        req += Localizer.Instance.Localize(eventInfo.RequireLevelsLocKey) + "\n";
                real += Localizer.Instance.Localize(eventInfo.RealLevelsLocKey) + "\n";
		    }
		    if (reason.HasFlag(EventNotAvailable.ReasonType.MinLevelSum))
		    {
		        req += Localizer.Instance.Localize(eventInfo.RequireLevelsSumLocKey) + "\n";
                real += Localizer.Instance.Localize(eventInfo.RealLevelsSumLocKey) + "\n";
		    }
		    if (reason.HasFlag(EventNotAvailable.ReasonType.MinRank))
		    {
		        req += Localizer.Instance.Localize(eventInfo.RequireRankLocKey) + "\n";
                real += Localizer.Instance.Localize(eventInfo.RealRankLocKey) + "\n";
		    }
		    if (reason.HasFlag(EventNotAvailable.ReasonType.Rarity))
		    {
		        req += Localizer.Instance.Localize(eventInfo.RequireRarityLocKey) + "\n";
                real += Localizer.Instance.Localize(eventInfo.RealRarityLocKey) + "\n";
		    }

		    this.descrLabel.text = req + "\n" + real;
		}
	}
}
