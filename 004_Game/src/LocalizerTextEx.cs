/*
 * Extends the localized label by treating its localized string as a composite format. Its
 * placeholders are filled with inspector-configured values, each rendered from player progress or
 * from a fixed tag.
 */
using UnityEngine;
using System;
using Localization;
using Local;
using Game.Common;
using System.Security;
using Game.Settings;

public class LocalizerTextEx : LocalizerTextComponent
{
	/// <summary>
	/// String and HardCurrency have no case of their own below, so they fall to the default and
	/// print the tag.
	/// </summary>
	enum ValueType
	{
		String = 0,
		Glory = 10,
		TargetGlory,
		Grade,
		TargetGrade,
		Rank,
		NextRank,
		SoftCurrency = 20,
		HardCurrency,
		Name = 30
	}

	[Serializable]
	class Value
	{
		[SerializeField]
		ValueType type;
		[SerializeField]
		string tag = string.Empty;

		public override string ToString()
		{
			switch(type)
			{
			case ValueType.Glory:
				return PlayerProgress.Instance.Glory.ToString();
			case ValueType.TargetGlory:
				return PlayerProgress.Instance.TargetGlory.ToString();
			case ValueType.Grade:
				return PlayerProgress.Instance.Grade.ToString();
			case ValueType.TargetGrade:
				return PlayerProgress.Instance.TargetGrade.ToString();
			case ValueType.Rank:
				// Rank becomes a key such as "rank 3" for the localizer, and a failed lookup is
				// ignored.
				string rankString = "rank " + PlayerProgress.Instance.Rank;
				try
				{
					Localizer.Instance.LocalizeAndFormat(rankString, out rankString);
				}
				catch(Exception)
				{}
				return rankString;
			case ValueType.NextRank:
				// Next rank is capped at MaxRank: with Rank 5 and MaxRank 5 it still shows "rank
				// 5".
				string nextRankString = "rank " + Mathf.Min(PlayerProgress.Instance.Rank + 1, PlayerSettings.Instance.MaxRank);
				try
				{
					Localizer.Instance.LocalizeAndFormat(nextRankString, out nextRankString);
				}
				catch(Exception)
				{}
				return nextRankString;
			case ValueType.SoftCurrency:
				return PlayerProgress.Instance.Gold.ToString();
			case ValueType.Name:
				return PlayerProgress.Instance.Name;
			default:
				return tag;
			}
		}
	}

	[SerializeField]
	Value[] values;

	protected override string PostProcess(string localized)
	{
		// The values array is passed as the format arguments, so {0} takes values[0] through its
		// ToString. A placeholder past the array's end makes string.Format throw, which the base
		// class catches and logs.
		return string.Format(localized, values);
	}
}
