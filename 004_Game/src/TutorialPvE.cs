/*
 * Runs the first-run adventure-map tutorial as a small state machine over TutorialStep.
 * StartTutorial picks the step from the saved PvE, PvE2 and PvE3 triggers and spawns that step's
 * guide character. When the character calls back through ITutorialCharacterListener,
 * TutorialCharacterShowing plays the step's dialogue, hides the guide, and then either spawns the
 * next guide or starts a scripted battle and saves a trigger. The map step ends in WaitAndStart,
 * which highlights the tutorial battle point and clicks it. The static OnShowOrHide event reports
 * when a guide appears and when its highlight is dismissed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game.Common;
using Game.Settings;
using UI;
using UI.DialogWindows;
using UnityEngine;
using Local;
using Socials;
using HAPClient.Progress;

public sealed class TutorialPvE : TutorialBase, TutorialCharacter.ITutorialCharacterListener
{
	/// <summary>
	/// Enable is set by SendToShowingSubscribers to the inverse of its argument, so subscribers get
	/// false while a guide is shown and true once its highlight callback runs.
	/// </summary>
	public class MyEventArgs: EventArgs
	{
		public bool Enable;

		public MyEventArgs(bool enable)
		{
			Enable = enable;
		}
	}

	/// <summary>
	/// Declaration order is not play order: a fresh run goes StartAngel, StartNecromancer, first
	/// battle; the next map visit goes ReturnNecromancer1, ReturnAngel, ReturnNecromancer2, second
	/// battle (End); the visit after that plays MapTutorial.
	/// </summary>
	public enum TutorialStep
	{
		StartAngel,
		StartNecromancer,
		ReturnNecromancer1,
		ReturnNecromancer2,
		ReturnAngel,
		MapTutorial,
		End,
	}

	/// <summary>
	/// Holds the prefab until StartTutorial or a step overwrites it with the spawned instance, so
	/// later Instantiate calls clone that instance.
	/// </summary>
	[SerializeField]
	private TutorialCharacter angelPrefab;

	[SerializeField]
	private TutorialCharacter necromancerPrefab;



	[SerializeField]
	private List<string> desc;

	[SerializeField]
	private List<string> angelTutorialText;
	[SerializeField]
	private List<string> necromancerTutorialText;

	[SerializeField]
	private List<string> angelReturnText;
	[SerializeField]
	private List<string> necromancerReturnText1;
	[SerializeField]
	private List<string> necromancerReturnText2;

	[SerializeField]
	private List<string> angelEnd;


	public TutorialStep CurrentStep { get { return currentStep; } }

	/// <summary>
	/// Recomputed only when StartTutorial runs on the map state; elsewhere StartTutorial spawns the
	/// guide for whatever this already holds.
	/// </summary>
	private TutorialStep currentStep = TutorialStep.StartAngel;

	/// <summary>
	/// Static, so it is shared by all instances and outlives them.
	/// </summary>
	private static EventHandler onShowHide;



	static void Skip()
	{
		if (Instance.CurrentStep == TutorialStep.StartAngel || Instance.CurrentStep == TutorialStep.StartNecromancer)
		{
			TutorialTriggers.Showed(TutorialTriggers.TutorialType.PvE);
		}
		else if (Instance.CurrentStep == TutorialStep.ReturnAngel || Instance.CurrentStep == TutorialStep.ReturnNecromancer1 || Instance.CurrentStep == TutorialStep.ReturnNecromancer2)
		{
			TutorialTriggers.Showed(TutorialTriggers.TutorialType.PvE2);
		}
		else if (Instance.CurrentStep == TutorialStep.MapTutorial)
		{
			TutorialTriggers.Showed(TutorialTriggers.TutorialType.PvE3);
		}
	}

	public static event EventHandler OnShowOrHide
	{
		add { onShowHide += value; }
		remove { onShowHide -= value; }
	}




	/// <summary>
	/// Assigned in Awake and cleared in OnDestroy only while it still points at the destroyed
	/// instance.
	/// </summary>
	public static TutorialPvE Instance
	{
		get;
		private set;
	}


	#region TutorialCharacter.ITutorialCharacterListener implementation
	/// <summary>
	/// Each branch shows a bottom panel with its step's text, analytics steps and hero settings;
	/// the callback passed to ShowBottom hides the guide and uses Coroutiner.InvokeAfter to wait
	/// until IsOut before going on.
	/// </summary>
	public void TutorialCharacterShowing(TutorialCharacter character)
	{
		switch(currentStep)
		{
		case TutorialStep.StartAngel:
			HeroSettings hs = Local.PlayerProgress.Instance.GetHeroSettings (105);
				

			List<GameAnalyticsTracker.TutorialSteps> step1 = new List<GameAnalyticsTracker.TutorialSteps> { GameAnalyticsTracker.TutorialSteps.TutorialStep1new, GameAnalyticsTracker.TutorialSteps.TutorialStep2new } ;

			TutorialPanel.ShowBottom (()=> {
				if(angelPrefab != null) {
					angelPrefab.Hide ();
					Coroutiner.InvokeAfter ( ()=>angelPrefab.IsOut ,()=> {
						if(necromancerPrefab != null) {
							// The step advances before the necromancer is spawned, so that
							// character's own showing callback lands in the StartNecromancer
							// branch.
							currentStep = TutorialStep.StartNecromancer;
							// Clears the angel's highlight before the new guide is highlighted.
							TutorialHighlight.Instance.Reset ();
							necromancerPrefab = Instantiate (necromancerPrefab);
							necromancerPrefab.TutorialCharacterListener = this;
							necromancerPrefab.transform.SetParent (this.transform, false);
							// Sends Enable = false now; the highlight's callback sends Enable =
							// true.
							SendToShowingSubscribers(true);
							TutorialHighlight.Instance.Highlight(necromancerPrefab.gameObject, necromancerPrefab.gameObject.FindRootCanvas(), ()=>{
								SendToShowingSubscribers(false);
							});


						}
					});
				}
			}, angelTutorialText, step1, hero: hs);
			break;

		case TutorialStep.StartNecromancer:
			HeroSettings nh = Local.PlayerProgress.Instance.GetHeroSettings (505);

			List<GameAnalyticsTracker.TutorialSteps> step2 = new List<GameAnalyticsTracker.TutorialSteps> { GameAnalyticsTracker.TutorialSteps.TutorialStep3new } ;

			TutorialPanel.ShowBottom (()=> {
				if(necromancerPrefab != null) {
					necromancerPrefab.Hide ();
					// This branch also hides the panel first, and starts the battle only after the
					// panel is hidden and the necromancer is out.
					TutorialPanel.Hide(()=> {
						Coroutiner.InvokeAfter ( ()=>necromancerPrefab.IsOut ,()=> {
							if(necromancerPrefab != null) {
								TutorialHighlight.Instance.Reset ();
								// Starts battle 0 at point 0 of area 0; the ReturnNecromancer2
								// branch starts battle 1 of the same point.
								StateAdventure.StartBattleByInfo (AreaSystem.Instance.GetByIndex (0).GetPointByIndex (0).Instance.GetBattleInfo (0));

								GameAnalyticsTracker.TutorialStep(GameAnalyticsTracker.TutorialSteps.TutorialStep4new);

								// PvE is saved only after the battle starts, so leaving before
								// this line makes StartTutorial choose StartAngel again.
								TutorialTriggers.Showed(TutorialTriggers.TutorialType.PvE);
							}
						});
					});
				}
			}, necromancerTutorialText, step2, hero: nh);
			break;


		case TutorialStep.ReturnAngel:
			HeroSettings rh = Local.PlayerProgress.Instance.GetHeroSettings (105);

			List<GameAnalyticsTracker.TutorialSteps> step3 = new List<GameAnalyticsTracker.TutorialSteps> { GameAnalyticsTracker.TutorialSteps.TutorialStep11} ;

			TutorialPanel.ShowBottom (()=> {
				if(angelPrefab != null) {
					angelPrefab.Hide ();
					Coroutiner.InvokeAfter ( ()=>angelPrefab.IsOut ,()=> {
						if(necromancerPrefab != null) {
							// Jumps to ReturnNecromancer2, so the necromancer's second text plays
							// when the new instance shows.
							currentStep = TutorialStep.ReturnNecromancer2;
							TutorialHighlight.Instance.Reset ();
							necromancerPrefab = Instantiate (necromancerPrefab);
							necromancerPrefab.TutorialCharacterListener = this;
							necromancerPrefab.transform.SetParent (this.transform, false);
							SendToShowingSubscribers(true);
							TutorialHighlight.Instance.Highlight(necromancerPrefab.gameObject, necromancerPrefab.gameObject.FindRootCanvas(), ()=>{
								SendToShowingSubscribers(false);
							});


						}
					});
				}
			}, angelReturnText, step3, hero: rh);
			break;
		case TutorialStep.ReturnNecromancer1:
			HeroSettings nh2 = Local.PlayerProgress.Instance.GetHeroSettings (505);

			List<GameAnalyticsTracker.TutorialSteps> step4 = new List<GameAnalyticsTracker.TutorialSteps> { GameAnalyticsTracker.TutorialSteps.TutorialStep10} ;

			TutorialPanel.ShowBottom (()=> {
				if(necromancerPrefab != null) {
					necromancerPrefab.Hide ();
					Coroutiner.InvokeAfter ( ()=>necromancerPrefab.IsOut ,()=> {
						if(angelPrefab != null) {
							// Set before spawning, so the angel's showing callback runs the
							// ReturnAngel branch.
							currentStep = TutorialStep.ReturnAngel;
							TutorialHighlight.Instance.Reset ();
							angelPrefab = Instantiate (angelPrefab);
							angelPrefab.TutorialCharacterListener = this;
							angelPrefab.transform.SetParent (this.transform, false);
							SendToShowingSubscribers(true);
							TutorialHighlight.Instance.Highlight(angelPrefab.gameObject, necromancerPrefab.gameObject.FindRootCanvas(), ()=>{
								SendToShowingSubscribers(false);
							});


						}
					});
				}
			}, necromancerReturnText1, step4, hero: nh2);
			break;
		case TutorialStep.ReturnNecromancer2:
			HeroSettings nh3 = Local.PlayerProgress.Instance.GetHeroSettings (505);

			List<GameAnalyticsTracker.TutorialSteps> step5 = new List<GameAnalyticsTracker.TutorialSteps> { GameAnalyticsTracker.TutorialSteps.TutorialStep12 } ;

			TutorialPanel.ShowBottom (()=> {
				if(necromancerPrefab != null) {
					necromancerPrefab.Hide ();
					TutorialPanel.Hide(()=> {
						Coroutiner.InvokeAfter ( ()=>necromancerPrefab.IsOut ,()=> {
							// End is set whether or not the necromancer reference is null; the
							// battle and the PvE2 save need it to be non-null.
							currentStep = TutorialStep.End;
							if(necromancerPrefab != null) {
								TutorialHighlight.Instance.Reset ();
								StateAdventure.StartBattleByInfo (AreaSystem.Instance.GetByIndex (0).GetPointByIndex (0).Instance.GetBattleInfo (1));

								TutorialTriggers.Showed(TutorialTriggers.TutorialType.PvE2);
							}
						});
					});
				}
			}, necromancerReturnText2, step5, hero: nh3);
			break;

		case TutorialStep.MapTutorial:
			HeroSettings ah = Local.PlayerProgress.Instance.GetHeroSettings (105);

			List<GameAnalyticsTracker.TutorialSteps> step6 = new List<GameAnalyticsTracker.TutorialSteps> { GameAnalyticsTracker.TutorialSteps.TutorialStep21, GameAnalyticsTracker.TutorialSteps.TutorialStep22 } ;

			TutorialPanel.ShowBottom (()=> {
				if(angelPrefab != null) {
					angelPrefab.Hide ();
					Coroutiner.InvokeAfter ( ()=>angelPrefab.IsOut ,()=> {
						// The map step spawns no further guide; WaitAndStart points the player at
						// the battle point instead.
						StartCoroutine (WaitAndStart ());
					});
				}
			}, angelEnd, step6, hero: ah);
			break;

		}
	}

	/// <summary>
	/// Steps poll IsOut instead of reacting here.
	/// </summary>
	public void TutorialCharacterHided (TutorialCharacter character)
	{
	}
	#endregion

	private void Awake()
	{
		Instance = this;
	}

    private void OnDestroy()
    {
        if(Instance == this)
        {
            Instance = null;
        }
    }

    void Start()
	{
		// If PvE is unseen, the player is authenticated and OlderGameStateExistsInCloud returns
		// true, the player is first asked about loading the cloud state; otherwise the tutorial
		// starts at once.
		if ( !TutorialTriggers.IsShowed( TutorialTriggers.TutorialType.PvE ) && AbstractSingletonBehaviour<SocialController, SocialController>.Instance.Authenticated && AbstractSingletonBehaviour<GPGCloudProgress, GPGCloudProgress>.Instance.OlderGameStateExistsInCloud ( ) )
		{
			try
			{
				UniversalConfirmDialog confirmDialog = Instantiate( AbstractSingletonBehaviour<WindowPrefabs, WindowPrefabs>.Instance.universalSimpleConfirmWindowPrefab );
				confirmDialog.ShowLoadGameStateConfirmation( );
				// Confirming synchronizes cloud data; StartTutorial is attached to Closed rather
				// than Confirm.
				confirmDialog.Confirm += ( ) =>
				{
					AbstractSingletonBehaviour<GPGCloudProgress, GPGCloudProgress>.Instance.SynchronizeCloudData( false );
				};
				confirmDialog.Closed += ( ) =>
				{
					StartTutorial( );
				};
			}
			catch ( System.Exception e )
			{
				// If building the dialog throws, the tutorial still starts, just without the
				// prompt.
				Debug.LogWarningF( "Exception while try to show update-alert: {0}", e );

				StartTutorial();
			}
		}
		else
		{
			StartTutorial();
		}
	}

	/// <summary>
	/// Polls every frame until StateManager finishes switching; nothing is shown if the map has no
	/// tutorial battle point.
	/// </summary>
	private IEnumerator WaitAndStart()
	{
		while (StateManager.IsSwitching)
		{
			yield return null;
		}
		if ((StateManager.Current as StateAdventure).AdventureMap.TutorialBattlePoint != null)
		{
			GameObject target = (StateManager.Current as StateAdventure).AdventureMap.TutorialBattlePoint.gameObject;

			SendToShowingSubscribers(true);

			List<GameAnalyticsTracker.TutorialSteps> step7 = new List<GameAnalyticsTracker.TutorialSteps> { GameAnalyticsTracker.TutorialSteps.TutorialStep23 } ;

			TutorialPanel.Show(target, () => {
				TutorialHighlight.Instance.Reset();
				TutorialPanel.Hide(()=> {
					TutorialTriggers.Showed(TutorialTriggers.TutorialType.PvE3);

					// Calls every click handler on the battle point with a fresh PointerEventData,
					// so the point reacts as if the player had tapped it.
					foreach(var component in target.GetComponents<UnityEngine.EventSystems.IPointerClickHandler>())
					{
						component.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current));
					}

					SendToShowingSubscribers(false);

					// Both analytics steps are logged only after the click has been simulated.
					GameAnalyticsTracker.TutorialStep(GameAnalyticsTracker.TutorialSteps.TutorialStep6);
					GameAnalyticsTracker.TutorialStep(GameAnalyticsTracker.TutorialSteps.TutorialStep24);
				});
			}, desc, step7);



			// No callback here; the panel's callback resets the highlight before hiding.
			TutorialHighlight.Instance.Highlight (target, target.FindRootCanvas ());
		}
	}




	private void SendToShowingSubscribers(bool isShowed)
	{
		// Passes the inverse of isShowed as Enable.
		onShowHide(this, new MyEventArgs(!isShowed));
	}



	/// <summary>
	/// The checks run in order and the first unsaved trigger decides, e.g. PvE saved but PvE2 not
	/// gives ReturnNecromancer1; with all three saved, tutorial progress is marked complete and the
	/// step becomes End.
	/// </summary>
	public void StartTutorial()
	{
		if (StateManager.CurrentState == StateManager.State.Map)
		{
			if (Local.PlayerProgress.Instance.Tutorial.IsComplete)
			{
				currentStep = TutorialStep.End;
			}
			else if (!TutorialTriggers.IsShowed(TutorialTriggers.TutorialType.PvE))
			{
				currentStep = TutorialStep.StartAngel;
			}
			else if (!TutorialTriggers.IsShowed(TutorialTriggers.TutorialType.PvE2))
			{
				currentStep = TutorialStep.ReturnNecromancer1;
			}
			else if (!TutorialTriggers.IsShowed(TutorialTriggers.TutorialType.PvE3))
			{
				currentStep = TutorialStep.MapTutorial;
			}
			else
			{
				Local.PlayerProgress.Instance.Tutorial.SetComplete ();
				currentStep = TutorialStep.End;
			}
		}

		// StartAngel, StartNecromancer and MapTutorial spawn the angel, the Return steps spawn the
		// necromancer, and End spawns nothing.
		switch (CurrentStep)
		{
		case TutorialStep.StartAngel:
		case TutorialStep.StartNecromancer:
		case TutorialStep.MapTutorial:
			angelPrefab = Instantiate (angelPrefab);
			angelPrefab.TutorialCharacterListener = this;
			angelPrefab.transform.SetParent (this.transform, false);
			SendToShowingSubscribers(true);
			TutorialHighlight.Instance.Highlight(angelPrefab.gameObject, angelPrefab.gameObject.FindRootCanvas(), ()=>{
				SendToShowingSubscribers(false);
			});
			break;
		case TutorialStep.ReturnNecromancer1:
		case TutorialStep.ReturnNecromancer2:
		case TutorialStep.ReturnAngel:
			necromancerPrefab = Instantiate (necromancerPrefab);
			necromancerPrefab.TutorialCharacterListener = this;
			necromancerPrefab.transform.SetParent (this.transform, false);
			SendToShowingSubscribers(true);
			TutorialHighlight.Instance.Highlight(necromancerPrefab.gameObject, necromancerPrefab.gameObject.FindRootCanvas(), ()=>{
				SendToShowingSubscribers(false);
			});
			break;
		case TutorialStep.End:
			break;
		}
	}

}
