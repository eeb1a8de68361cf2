/*
 * Confirm dialog that can close itself when a battle ends, and can turn its confirm button into a
 * route to buying a locked hero slot. Setting IsAutoCloseEnabled to true subscribes AutoClose to
 * the session's status changes once, or closes at once when there is no session. Setting
 * IsEnabledTransitionToParty relabels the button and, when a heroes collection exists, hooks
 * OnToPartyClick onto Confirm once.
 */
using Localization;
using System.Collections;
using UnityEngine;

namespace UI.DialogWindows
{
	public class DialogAutoClose : ConfirmDialog
	{
		[SerializeField] private UnityEngine.UI.Text confirmButtonText;

		private bool isAutoCloseEnabled = false;
		private bool isAutoCloseSubscribed = false;

		private bool isToPartySubscribed = false;

		public bool IsEnabledTransitionToParty
		{
			set
			{
				if (value == false)
				{
					Localizer.LocalizeAndShow(confirmButtonText,"ok");
				}
				else
				{
					Localizer.LocalizeAndShow(confirmButtonText, "unlock reward battle");
					if (isToPartySubscribed == false)
					{
                        if (GameActivities.Current.HeroesCollection)
						{
							Confirm += OnToPartyClick;
							this.isToPartySubscribed = true;
						}
						else
						{
							DisableUI.SetEnabled(confirmButton.gameObject,false);
						}
					}
				}
			}
		}

		public bool IsAutoCloseEnabled
		{
			set
			{
				this.isAutoCloseEnabled = value;
				// False only records the flag: an existing subscription stays, and AutoClose
				// ignores statuses until the flag is true again.
				if (value == false) return;
				// The else branch also runs when a subscription already exists, so setting true a
				// second time closes the dialog.
				if (Game.Battle.Session.Instance != null && this.isAutoCloseSubscribed == false)
				{
					Game.Battle.Session.Instance.OnStatusChange += this.AutoClose;
					this.isAutoCloseSubscribed = true;
				}
				else Close ();
			}
			get 
			{
				return this.isAutoCloseEnabled;
			}
		}

		private void AutoClose(Game.Battle.Session.GameStatus status)
		{
			if (this.IsAutoCloseEnabled == false) return;
			if(Game.Battle.Session.Instance != null)
			{
				// Only the three end states close the dialog. Unsubscribing first keeps later
				// status changes from calling Close again.
				if(status == Game.Battle.Session.GameStatus.PlayerWin || status == Game.Battle.Session.GameStatus.EnemyWin || status == Game.Battle.Session.GameStatus.Draw)
				{
					Game.Battle.Session.Instance.OnStatusChange -= this.AutoClose;
					Close();
				}
			}
			else Close ();
		}

		private void OnToPartyClick()
		{
			// The handler removes itself so it runs once. isToPartySubscribed stays true, so
			// setting the property again does not re-add it.
			Confirm -= OnToPartyClick;
			Coroutiner.StartCoroutine(ShowBuyLockedSlot ());
		}

		IEnumerator ShowBuyLockedSlot()
		{
			// Waits 0.2 s, requests the Heroes state, then polls every frame until that state is
			// current before opening the locked-slot flow.
			yield return new WaitForSeconds(0.2f);
			
			StateManager.SetState(StateManager.State.Heroes, false);
			while (StateManager.CurrentState != StateManager.State.Heroes)
			{
				yield return null;
			}
			var state = StateManager.Current as StateHeroes;
			
			if (state != null)
			{
				var screen = StateManager.Current.GetComponentInChildren<HeroCollectionScreen>();
				if (screen != null)
				{
					screen.OnLockedSlotClicked();
				}
			}
		}
	}

}
