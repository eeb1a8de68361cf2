namespace Match3.Game.Interfaces
{
	/// <summary>
	/// Key-value storage of the player's settings, reached through Match3.PlayerPrefs.
	/// </summary>
	public interface IPlayerPrefs : IBaseInterface
	{
		bool HasKey(string key);

		void DeleteKey(string key);

		void DeleteAll();

		void Save();

		void SetString(string key, string value);

		string GetString(string key, string defaultValue);

		void SetInt(string key, int value);

		int GetInt(string key, int defaultValue);

		void SetFloat(string key, float value);

		float GetFloat(string key, float defaultValue);

		string LocalPlayerKey { get; }
	}
}
