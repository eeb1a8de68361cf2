/*
 * Shows the player's Diamond count in the attached Text and refreshes it once a second.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

using Local;

[RequireComponent( typeof( Text ) )]
public class HubHardCurrency : MonoBehaviour
{
	private const float REFRESH_PERIOD = 1f;
	
	private Text text;
	
	private void Start()
	{
		// If PlayerProgress is missing at Start, nothing is shown or refreshed later.
		if (PlayerProgress.Instance != null)
		{
			text = GetComponent<Text>();
			StartCoroutine( RefreshPeriodic( REFRESH_PERIOD ) );
		}
	}
	
	private void Refresh()
	{
		if (text != null) 
		{
			string targetText = PlayerProgress.Instance.Diamond.ToString();
			if (text.text != targetText)
				text.text = targetText;
				
		}
    }
    
    private IEnumerator RefreshPeriodic(float periodSeconds)
	{
		Refresh();
        yield return new WaitForSeconds( periodSeconds );
        // Each pass starts a fresh coroutine after the wait, so the loop runs until the GameObject
        // is deactivated or destroyed.
        StartCoroutine( RefreshPeriodic( periodSeconds ) );
    }
}
