/*
 * Writes the player's max win streak into the attached Text once, in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public sealed class InfoMaxWinStreak : MonoBehaviour {

	private void Awake()
	{
		GetComponent<Text>().text = Local.PlayerProgress.Instance.MaxWinStreak.ToString();
	}
}
