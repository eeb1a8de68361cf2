/*
 * Switches to the Bank state, either from a click on an interactable Button or from the static
 * ShowStore call. The switch is refused while a state switch or the loading screen is active.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI.CurrencyStore
{
	public class OpenStoreButton : MonoBehaviour, IPointerClickHandler
	{
		[SerializeField]
		private bool destroyIfNotAvailable = true;

		protected Button button = null;

		public static void ShowStore()
		{
			if (StateManager.IsSwitching)
			{
				Debug.LogWarning("OpenStoreButton.OnPointerClick() blocked by StateManager switching");
				return;
			}

			if (LoadingScreen.IsShowed)
			{
				Debug.LogWarning("OpenStoreButton.OnPointerClick() blocked by LoadingScreen");
				return;
			}

			// Copying into a stack means the loop does not enumerate AllWindows itself while
			// windows close. Windows are visited in reverse of the list's order.
			var activeWindows = new Stack<BaseWindow>(BaseWindow.AllWindows);
			foreach (var window in activeWindows)
			{
				window.CloseBy(StateManager.State.Bank); // Защищенная окна не закроются автоматически.
                                                         // Они выключаются при смене состояния
			}
			StateManager.SetState(StateManager.State.Bank);
		}

		void Awake()
		{
			// Destroys the whole button object when the player's Info.Bank flag is off, unless
			// destroyIfNotAvailable is cleared in the inspector.
			if (destroyIfNotAvailable && !Local.PlayerProgress.Instance.Info.Bank)
				Destroy(this.gameObject);

			button = GetComponent<Button>();
		}

		void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
		{
			// Without a Button component on the object, clicks never open the store.
			if (!StateManager.IsSwitching && button && button.interactable)
			{
				ShowStore();
			}
		}
	}
}
