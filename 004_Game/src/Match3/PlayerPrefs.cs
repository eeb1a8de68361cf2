/*
 * Forwards preference storage to an IPlayerPrefs implementation fetched lazily from Interface.
 * When none is registered, writes and deletions are dropped and reads return the caller's default.
 * Keys passed to DeleteKeyPostoponed are removed only on the next Save, just before the
 * implementation's own Save.
 */
using System.Collections.Generic;
using Game.Settings;
using System.Text;
using UnityEngine;
using Match3.Game;
using Match3.Game.Interfaces;

namespace Match3
{
  static class PlayerPrefs
  {
    public static bool HasKey(string key)
    {
      return HasInstance && prefs.HasKey(key);
    }
    
    public static void DeleteKey(string key)
    {
      if (HasInstance) prefs.DeleteKey(key);
    }
    
    public static void DeleteAll()
    {
      if (HasInstance) prefs.DeleteAll();
    }
    
    /// <summary>
    /// Postponed keys stay queued if no implementation is available when Save is called.
    /// </summary>
    public static void Save()
    {
      if (HasInstance) 
      {
        foreach (string key in postoponedKeys)
        {
          prefs.DeleteKey(key);
          Debug.Log("Key "+key+" was finally deleted");
        }
        postoponedKeys.Clear();

        prefs.Save();
      }
    }
    
    public static void SetString(string key, string value)
    {
      if (HasInstance) prefs.SetString(key, value);
    }
    
    public static string GetString(string key, string defaultValue="")
    {
      return HasInstance ? prefs.GetString(key, defaultValue) : defaultValue;
    }
    
    public static void SetInt(string key, int value)
    {
      if (HasInstance) prefs.SetInt(key, value);
    }
    
    public static int GetInt(string key, int defaultValue=0)
    {
      return HasInstance ? prefs.GetInt(key, defaultValue) : defaultValue;
    }
    
    public static void SetFloat(string key, float value)
    {
      if (HasInstance) prefs.SetFloat(key, value);
    }
    
    public static float GetFloat(string key, float defaultValue=0)
    {
      return HasInstance ? prefs.GetFloat(key, defaultValue) : defaultValue;
    }

    public static string LocalPlayerKey
    {
      // Falls back to a fixed key name when there is no implementation.
      get { return HasInstance ? prefs.LocalPlayerKey : "PlayerKey"; }
    }


    /// <summary>
    /// Retries the lookup on every access while nothing is found, so an implementation registered
    /// later is picked up; once one is found, it is kept.
    /// </summary>
    private static bool HasInstance
    {
      get 
      {
        if (prefs == null)
          prefs = Interface.Get<IPlayerPrefs>();
        
        return prefs != null;
      }
    }

    public static void DeleteKeyPostoponed(string key)
    {
      // Keys are stored in a set, so postponing the same key twice deletes it only once.
      postoponedKeys.Add(key);
      Debug.Log("Old key "+key+" was postponed to delete");
    }

    private static IPlayerPrefs prefs = null;
    private static HashSet<string> postoponedKeys = new HashSet<string>();
  }


}
