/*
 * Shows a window listing the players of an event rating, with a header localized by the player's
 * group. Show stores the event id in a static field, instantiates the prefab and calls Build.
 * Build adds one RatingPlayerItem per player under topPlayersRoot, sets a default header,
 * subscribes to event-info updates and sets the group title at once. Later updates for the same
 * event id retitle the header, and OnDestroy unsubscribes.
 */
using GameEvent;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	public class RatingWindow : SimpleWindow
	{
		/// <summary>
		/// Bundles the data one window displays. Show passes a default DateTime as the expiration
		/// date.
		/// </summary>
		public class RatingInfoWrapper
		{
			public RatingInfoWrapper(PlayerRatingInfo[] players, Sprite resultIconImage, DateTime expirationDate)
			{
				Players = players;
				ResultIconImage = resultIconImage;
				ExpirationDate = expirationDate;
			}

			public PlayerRatingInfo[] Players { get; private set; }
			public Sprite ResultIconImage { get; private set; }
			public DateTime ExpirationDate { get; private set; }
		}

		[SerializeField]
		private Button goToTopButton;
		[SerializeField]
		private Button goToSelfButton;
		[SerializeField]
		private Text ratingTimerText;
		[SerializeField]
		private RatingPlayerItem ratingItemPrefab;
		[SerializeField]
		private RectTransform topPlayersRoot;
		[SerializeField]
		private RectTransform otherPlayersRoot;
		[SerializeField]
		private Text ratingHeader;
		private RatingInfoWrapper currentRatingInfo;
	    /// <summary>
	    /// Static, so it holds the id from the most recent Show call and is shared by every open
	    /// window.
	    /// </summary>
	    private static int EventId;

		public void Build(RatingInfoWrapper rating)
		{
			if (rating != null)
			{
				foreach (var playerInfo in rating.Players)
				{
					var item = Instantiate(ratingItemPrefab);
					item.transform.SetParent(topPlayersRoot);
					item.transform.localScale = Vector3.one;

					item.BuildForPlayer(playerInfo, rating.ResultIconImage, false);
				}
			}
			else
			{
				Debug.LogErrorF("Building rating window with NULL data!");
			}
			currentRatingInfo = rating;

			ratingHeader.text = Localization.Localizer.Instance.Localize("rating loc key");

			// Removing before adding keeps a single subscription when Build runs more than once on
			// the same window.
			GameEvent.EventsController.Instance.EventActualInfoUpdated -= SetTitlePostponed;
			GameEvent.EventsController.Instance.EventActualInfoUpdated += SetTitlePostponed;
			SetTitle();
		}

		void SetTitle()
		{
			if (GameEvent.EventsController.Instance.GetEventActualInfo(EventId) == null)
			{
				return;
			}
			var groupInt = GameEvent.EventsController.Instance.GetEventActualInfo(EventId).Group;
			string localeTitle = "rating_group_" + groupInt;
			// A group of 2 gives the key "rating_group_2". A negative group falls back to the
			// generic "rating loc key" header.
			ratingHeader.text = groupInt >= 0 ? Localization.Localizer.Instance.Localize(localeTitle) : Localization.Localizer.Instance.Localize("rating loc key");
		}

		private void SetTitlePostponed(GameEvent.EventActualInfo obj)
		{
			// The update can arrive after the window is destroyed; Unity's overloaded == makes
			// this == null true in that case.
			if (this == null || ratingHeader == null)
			{
				return;
			}
			if (obj.EventId != EventId)
			{
				return;
			}
			string localeTitle = "rating_group_" + obj.Group;
			ratingHeader.text = obj.Group >= 0 ? Localization.Localizer.Instance.Localize(localeTitle) : Localization.Localizer.Instance.Localize("rating loc key");
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			GameEvent.EventsController.Instance.EventActualInfoUpdated -= SetTitlePostponed;
		}

		public static RatingWindow Show(PlayerRatingInfo[] rating, Sprite resultIconImage, int eventId)
		{
			EventId = eventId;
			var wnd = Instantiate(WindowPrefabs.Instance.ratingWindow);
			wnd.Build(new RatingInfoWrapper(rating, resultIconImage, new DateTime()));

			return wnd;
		}

		private void UpdateTimer()
		{
			if (currentRatingInfo == null)
			{
				ratingTimerText.text = "--:--:--";
			}
			else
			{
				var utcNow = GameCore.CurrentTimeUtc;
				// The remaining time is shown as days:hours:minutes:seconds, each padded to two
				// digits. For example, 1 day 2 h 3 min 4 s gives "01:02:03:04". An expiration that
				// has already passed shows dashes.
				var diff = currentRatingInfo.ExpirationDate - utcNow;
				if (currentRatingInfo.ExpirationDate < utcNow)
				{
					ratingTimerText.text = "--:--:--";
				}
				else
				{
					ratingTimerText.text = string.Format("{0:D2}:{1:D2}:{2:D2}:{3:D2}", diff.Days, diff.Hours, diff.Minutes, diff.Seconds);
				}
			}
		}
	}
}
