/*
 * Exposes the game's key-encrypting PlayerPrefs through the IPlayerPrefs interface, forwarding each
 * call unchanged.
 */
using Match3.Game.Interfaces;

namespace GameInterface
{
	public sealed class PlayerPrefsWrapper : IPlayerPrefs
	{
		bool IPlayerPrefs.HasKey(string key)
		{
			return PlayerPrefs.HasKey(key);
		}

		void IPlayerPrefs.DeleteKey(string key)
		{
			PlayerPrefs.DeleteKey(key);
		}

		void IPlayerPrefs.DeleteAll()
		{
			PlayerPrefs.DeleteAll();
		}

		void IPlayerPrefs.Save()
		{
			PlayerPrefs.Save();
		}

		void IPlayerPrefs.SetString(string key, string value)
		{
			PlayerPrefs.SetString(key, value);
		}

		string IPlayerPrefs.GetString(string key, string defaultValue)
		{
			return PlayerPrefs.GetString(key, defaultValue);
		}

		void IPlayerPrefs.SetInt(string key, int value)
		{
			PlayerPrefs.SetInt(key, value);
		}

		int IPlayerPrefs.GetInt(string key, int defaultValue)
		{
			return PlayerPrefs.GetInt(key, defaultValue);
		}

		void IPlayerPrefs.SetFloat(string key, float value)
		{
			PlayerPrefs.SetFloat(key, value);
		}

		float IPlayerPrefs.GetFloat(string key, float defaultValue)
		{
			return PlayerPrefs.GetFloat(key, defaultValue);
		}

		string IPlayerPrefs.LocalPlayerKey
		{
			get { return Local.ManagerCaller.PLAYER_KEY; }
		}
	}
}
