/*
 * Base dialog window that opens with a scale-in animation and closes with a scale-out animation
 * before it destroys itself. Show takes Current when it is unset and plays the open sound. Close
 * releases Current and raises Closing. Without an Animator it raises Closed and destroys at once;
 * otherwise CloseRoutine waits for scale_out to finish first. Awake wires the close buttons, and
 * Clicked ignores clicks while some tutorial steps are pending.
 */
using Protocol;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UI.DialogWindows
{
	public class Dialog : BaseWindow
	{
		protected bool isClosing = false;
		
		[SerializeField] protected Button[] closeButtons;
		[SerializeField] protected Image    image;
		[SerializeField] protected Text     titleText;
		private Animator anim; 
		
		public UnityAction Closing = delegate{};
		public UnityAction Closed  = delegate{};
		
		
		public virtual void Show()
		{
			if (Current == null)
			{
				Current = this;
			}

			anim = GetComponent<Animator>();
			if (anim != null)
			{
				anim.Play("scale_in");
				// Evaluating the animator with zero delta applies the first scale_in frame now,
				// before the window is first drawn.
				anim.Update(0f);
				StartCoroutine(UpdateCanvases());
			}
			Sounds.PlaySound("window_open", 0f, 0.35f);
		}
		
		public override void Close()
		{
			if (InfoName.InEdit)
			{
				return;
			}

			// isClosing is set once scale_out starts, so further Close calls during the animation
			// return here.
			if (isClosing)
			{
				return;
			}

			base.Close();

			if (Current == this)
			{
				Current = null;
			}

			Sounds.PlaySound("window_close", 0f, 0.35f);
			
			Closing();

			anim = GetComponent<Animator>();
			if (!anim)
			{
				Closed();
				Destroy(gameObject);
				return;
			}

			anim.Play("scale_out");
			StartCoroutine(CloseRoutine());
			isClosing = true;
		}

	    protected override IEnumerator CloseRoutine()
	    {
	        // Waits until the animator has really entered scale_out and its normalized time
	        // reaches 1, so a frame still in the previous state cannot end the wait early.
	        while (anim.GetCurrentAnimatorStateInfo(0).IsName("scale_out") == false
	                     || anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
	        {
	            yield return null;
	        }
	        Closed();
	        Destroy(gameObject);
	    }

	    private IEnumerator UpdateCanvases()
		{
			yield return new WaitForEndOfFrame();
			Canvas.ForceUpdateCanvases();
		}
		
		protected override void Awake ()
		{
			base.Awake ();
			Canvas canvas = GetComponent<Canvas>();
			UIHelper.SetCamera(canvas);
			
			// Each button calls Close directly, so those clicks skip the tutorial checks in
			// Clicked.
			for (int i = 0; i < closeButtons.Length; i++)
			{
				closeButtons[i].onClick.AddListener (Close);
			}
		}

		public override void Clicked()
		{
		    // Unity's overloaded equality makes a destroyed component equal null, so clicks on an
		    // already destroyed window stop here.
		    if (this == null)
			{
                return;
			}
            // Since && binds tighter than ||, this matches two cases: an unseen hub tutorial with
            // an enabled TutorialSetName child, or an unseen inventory tutorial while in the
            // Inventory state.
            if (!TutorialTriggers.IsShowed(TutorialTriggers.TutorialType.Hub, GameActivities.Info.Activity.PlayerInfo)
                   && GetComponentsInChildren<TutorialSetName>().Where(a => a.enabled == true).Count() > 0
                   || StateManager.CurrentState == StateManager.State.Inventory
                   && !TutorialTriggers.IsShowed(TutorialTriggers.TutorialType.Inventory, null)) 
			{
				return;
			}

			// base.Clicked closes the dialog; a second Close would pop another window.
			base.Clicked();

		}
	}
}
