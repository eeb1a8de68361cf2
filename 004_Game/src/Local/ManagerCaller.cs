/*
 * Keeps the player profile as one JSON string in PlayerPrefs under PLAYER_KEY. Awake loads it,
 * falls back to the bundled empty profile, and turns the stored millisecond count into
 * TotalPlayingTime. GetPlayerProgress copies the time back the other way.
 */
using UnityEngine;

namespace Local
{
	/// <summary>
	///     Local profile
	/// </summary>
	public class ManagerCaller : ControllerSingletonAbstract<ManagerCaller>
	{
		public const string PLAYER_KEY = "PlayerKey";

		[SerializeField] private TextAsset emptyProfile;

		/// <summary>
		///     Call to manager to read player data from local storage
		/// </summary>
		public static string GetPlayerProgress()
		{
			// As a side effect, the running total is written into the millisecond field before the
			// stored JSON is returned. That JSON may be null or empty when nothing has been saved.
			PlayerProgress.Instance.PlayedTime = PlayerProgress.Instance.TotalPlayingTime.TotalMilliseconds;
			return PlayerPrefs.GetString(PLAYER_KEY, null);
		}

		/// <summary>
		///     Call to manager to load profile from local storage
		/// </summary>
		public void LoadProfile()
		{
			string json = PlayerPrefs.GetString(PLAYER_KEY, null);
			if (string.IsNullOrEmpty(json))
			{
				// Without the prefab that wires emptyProfile, the same text is read from Resources.
				if (emptyProfile == null)
				{
					emptyProfile = Resources.Load<TextAsset>("emptyProfile");
				}
				json = emptyProfile.text;
			}

			Manager.Deserialize(json, (PlayerProgress player) => PlayerProgress.Instance = player);

			double playedTime = PlayerProgress.Instance.PlayedTime;
			// A stored time of zero or less starts at zero. For example, -5 gives TimeSpan.Zero.
			PlayerProgress.Instance.TotalPlayingTime = System.TimeSpan.FromMilliseconds(playedTime > 0 ? playedTime : 0);
		}

		/// <summary>
		///     Call to manager to save profile in local storage
		/// </summary>
		public void SaveProfile(string json)
		{
			PlayerPrefs.SetString(PLAYER_KEY, json);
			PlayerPrefs.Save();
		}

		protected override void Awake()
		{
			base.Awake();
			LoadProfile();
		}
	}
}
