/*
 * One marker on a winstreak track for step num. It compares the player's current step with num and
 * picks Closed when the step is below num, Current when equal and Completed when above. It then
 * activates the matching object group and recolours and resizes the bonus text. Awake sets the
 * first state and writes the bonus percent from the PlayerSettings coefficients at index num.
 * Update re-checks every frame and applies only changes. A point marked last never shows Completed
 * and stays Current once reached.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public sealed class InfoWinStreakPoint : MonoBehaviour
{
	/// <summary>
	/// The values equal the sign of a comparison, so a clamped CompareTo result can be cast
	/// straight to State.
	/// </summary>
	private enum State { Closed = -1, Current = 0, Completed = 1 }

	[SerializeField]
	private int num;

	[SerializeField]
	private GameObject[] closedObjects, currentObjects, completedObjects;

	[SerializeField]
	private Text bonusText;
	
	[SerializeField]
	private Color bonusColorDisabled = Color.white;

	[SerializeField]
	private Color bonusColorEnabled = Color.white;

	[SerializeField]
	private int bonusFontSizeDisabled = 47, bonusFontSizeEnabled = 47;

	[SerializeField]
	private bool last;

	private State state = State.Closed;

	private int Winstreak
	{
		get
		{
			// Returning -1 when there is no progress makes any num of 0 or more compare as Closed.
			if(Local.PlayerProgress.Instance == null)
				return -1;
			
			return Local.PlayerProgress.Instance.WinstreakStep;
		}
	}

	private void Awake()
	{
		if(Local.PlayerProgress.Instance == null)
		{
			SetState(State.Closed);
		}
		else
		{
			// Example: step 3 against num 2 gives Completed, step 2 gives Current, and step 1
			// gives Closed.
			SetState((State)Mathf.Clamp(Winstreak.CompareTo(num), -1, 1));
		}
		
		// The bonus is written only once. num must be a valid index into Coefs.
		bonusText.text = string.Format("{0}%", SingletonBehaviour<Game.Settings.PlayerSettings>.Instance.WinstrickDamage.Multiplier.Coefs[num]);
	}

	private void Update()
	{
		State newState = (State)Mathf.Clamp(Winstreak.CompareTo(num), -1, 1);
		
		if(newState != state)
		{
			// For the last point, Completed after Current is skipped because SetState would map it
			// back to Current. Without this guard it would be re-applied every frame.
			if(!last || newState != State.Completed || state != State.Current)
				SetState(newState);
		}
	}

	private void SetState(State state)
	{
		// The last point stays highlighted as Current when the streak goes past it.
		if(last && state == State.Completed)
			state = State.Current;
		
		GameObject[] activateObjects = state == State.Current ? currentObjects : (state == State.Completed ? completedObjects : closedObjects);
		
		// Groups are compared by reference, so every group except the chosen one is switched off
		// before the chosen one is switched on.
		if(activateObjects != closedObjects)
			SetEnabled(closedObjects, false);
		
		if(activateObjects != currentObjects)
			SetEnabled(currentObjects, false);
		
		if(activateObjects != completedObjects)
			SetEnabled(completedObjects, false);
		
		SetEnabled(activateObjects, true);
		
		if(bonusText != null)
		{
			bonusText.color = ( state == State.Current ? bonusColorEnabled : bonusColorDisabled );
			bonusText.fontSize = ( state == State.Current ? bonusFontSizeEnabled : bonusFontSizeDisabled );
		}
		
		this.state = state;
	}
	
	private void SetEnabled(GameObject[] objects, bool enabled)
	{
		// Unassigned arrays and empty entries are skipped.
		if(objects == null)
			return;
		
		foreach(GameObject o in objects)
		{
			if(o != null)
				o.SetActive(enabled);
		}
	}
}
