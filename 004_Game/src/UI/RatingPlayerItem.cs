/*
 * Fills one row of a rating list and handles taps on it. Both builders write the name, rank,
 * frame, place and result into the row. For the player's own row, the name and grades come from
 * PlayerProgress. A tap first invokes OnClick. Then, if CanOpenRatingWindow is set, it opens the
 * current event's rating, switching to the Event state first when needed.
 */
using GameEvent;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI
{
	public class RatingPlayerItem : MonoBehaviour, IPointerClickHandler
	{
		[System.Serializable]
		public class ItemFrameImages
		{
			public Sprite selfImageSprite;
			public Sprite otherImageSprite;
		}

		[SerializeField]
		private Image frameImage;
		[SerializeField]
		private ItemFrameImages frameImageSprites;
		[SerializeField]
		private Text playerNameText;
		[SerializeField]
		private Text playerPlaceText;
		[SerializeField]
		private Image resultIconImage;
		[SerializeField]
		private Text resultText;
		[SerializeField]
		private HubRank rankIcon;

		public System.Action<RatingPlayerItem> OnClick;

		/// <summary>
		/// Width given to the row's RectTransform when a builder is called with isShort. The row's
		/// height is kept.
		/// </summary>
		[SerializeField]
		private float shortLength = 980f;

		public bool CanOpenRatingWindow { get; set; }

		public void BuildForLocalPlayer(long place, long result, Sprite resultImage, bool isShort)
		{
			playerNameText.text = Local.PlayerProgress.Instance.Name;
			rankIcon.BuildForRating(Local.PlayerProgress.Instance.GradesCollected);
			frameImage.sprite = frameImageSprites.selfImageSprite;
			// Place is zero-based, and a negative or long.MaxValue place means unranked. Place 0
			// shows "1", while -1 or long.MaxValue shows "--".
			playerPlaceText.text = (place < 0 || place == long.MaxValue) ? "--" : (place + 1).ToString();
			resultText.text = (result < 0) ? "--" : result.ToString();
			resultIconImage.sprite = resultImage;

			if (isShort)
			{
				var rectTransform = GetComponent<RectTransform>();
				rectTransform.sizeDelta = new Vector2(shortLength, rectTransform.sizeDelta.y);
			}
		}

		public void BuildForPlayer(PlayerRatingInfo playerInfo, Sprite resultImage, bool isShort)
		{
			if (playerInfo.IsSelf)
			{
				playerNameText.text = Local.PlayerProgress.Instance.Name;
				rankIcon.BuildForRating(Local.PlayerProgress.Instance.GradesCollected);
				frameImage.sprite = frameImageSprites.selfImageSprite;
			}
			else
			{
				playerNameText.text = playerInfo.Name;
				rankIcon.BuildForRating(playerInfo.GradesCollected);
				frameImage.sprite = frameImageSprites.otherImageSprite;
			}

			playerPlaceText.text = (playerInfo.Place < 0 || playerInfo.Place == long.MaxValue) ? "--" : (playerInfo.Place + 1).ToString();
			resultText.text = (playerInfo.Result < 0) ? "--" : playerInfo.Result.ToString();
			resultIconImage.sprite = resultImage;
			// Only a positive result on the player's own row is stored as the last PvP event
			// result. A result of 0 or below leaves the stored value as it was.
			if (playerInfo.IsSelf && playerInfo.Result > 0)
			{
				GameEvent.EventsController.Instance.PlayerResultInLastPvpEvent = playerInfo.Result;
			}

			if (isShort)
			{
				var rectTransform = GetComponent<RectTransform>();
				rectTransform.sizeDelta = new Vector2(shortLength, rectTransform.sizeDelta.y);
			}
		}

		void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
		{
			if (OnClick != null)
			{
				// A subscriber's exception is logged rather than thrown, so the rating-window step
				// below still runs.
				try
				{
					OnClick.Invoke(this);
				}
				catch (System.Exception e)
				{
					Debug.LogErrorF("Exception while handle RatingPlayerItem.OnClick: {0}", e);
				}
			}

			if (CanOpenRatingWindow)
			{
				OpenRatingWindow();
			}
		}

		private void OpenRatingWindow()
		{
			var state = StateManager.Current as StateEvent;
			if (state != null)
			{
				state.OpenCurrentEventRating();
			}
			else
			{
				Coroutiner.StartCoroutine(OpenRatingWindowAfterSwitchToEventState());
			}
		}

		/// <summary>
		/// Requests the Event state and waits until it is current and no switch is in progress. It
		/// then waits one more frame before calling OpenRatingWindow. If that call still finds no
		/// StateEvent, it starts this coroutine again.
		/// </summary>
		private System.Collections.IEnumerator OpenRatingWindowAfterSwitchToEventState()
		{
			StateManager.SetState(StateManager.State.Event);
			while (StateManager.CurrentState != StateManager.State.Event
				|| StateManager.IsSwitching)
			{
				yield return null;
			}
			yield return null;

			OpenRatingWindow();
		}
	}
}
