/*
 * Formats the attached Text's authored template once with the win rate percent, the win count and
 * the PvP count.
 */
using UnityEngine;
using Local;
using Game;
using Game.Settings;
using UI.HeroInfo;
using UI;
using UnityEngine.UI;
using Elsarex.Framework;

[RequireComponent(typeof(Text))]
public sealed class InfoWinRate: MonoBehaviour {

	private void Awake()
	{
		Text text = GetComponent<Text>();
		PlayerProgress playerProgress = PlayerProgress.Instance;
		// For example, 7 wins in 9 PvP matches gives 77.8, which rounds to 78. Zero matches gives
		// 0 instead of dividing by zero.
		text.text = string.Format(text.text,
		  playerProgress.PvpCount > 0 ?
		  Mathf.RoundToInt((float)playerProgress.WinCount / (float)playerProgress.PvpCount * 100f) : 0, 
		  playerProgress.WinCount,
		  playerProgress.PvpCount
		  );
	}
}
