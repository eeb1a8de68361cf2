/*
 * Keeps the player's feature-unlock flags in one shared Info instance. That instance is loaded
 * from the device store under a fixed key when the class is first used, and written back whenever
 * it changes. Server payloads are deserialized into a temporary Info and OR-merged in, so they can
 * add unlocks but never remove them. Changes to any other Info object affect only that object;
 * saving happens only when the changed object is the shared one.
 */
using UnityEngine;

public static class GameActivities
{
    private const string PREFS_KEY = "GAME_ACTIVITIES";

    public sealed class Info
    {
         
        /// <summary>
        /// Each value is an index into the unlocked array, so the member order must match the
        /// default initializer below: PlayerInfo is 0 and each following member is one higher, up
        /// to AvailablePvP at 7.
        /// </summary>
        public enum Activity : int
        {
            PlayerInfo = 0,
            Bank,
            Inventory,
            Heroes,
            Portal,
            PvE,            
            PvP,
            AvailablePvP,
        }


        /// <summary>
        /// The defaults unlock PlayerInfo, Bank and PvE (indices 0, 1 and 5); every other activity
        /// starts locked.
        /// </summary>
        bool[] unlocked = new bool[]
        {
            true, true, false, false, false, true, false, false,
        };

        public Info()
        {
        }

        bool Get(Activity acitivity)
        {
            // A null array, a negative index or an index past the end all read as locked instead
            // of throwing.
            return unlocked != null && unlocked.Length > (int)acitivity && (int)acitivity > -1 && unlocked[(int)acitivity];
        }

        public bool IsUnlocked(Activity activity)
        {
            return Get(activity);
        }

        void Set(Activity acitivity, bool value)
        {
            // Writes outside the array are silently dropped. Only the shared instance triggers a
            // save, so editing a separate copy, such as a freshly deserialized one, never touches
            // storage.
            if (unlocked != null && unlocked.Length > (int)acitivity && (int)acitivity > -1)
            {
                unlocked[(int)acitivity] = value;
                if(GameActivities.info == this)
                    GameActivities.Save();
            }
        }   

        public void Unlock(Activity activity)
        {
            Set(activity, true);
        }

        public bool PlayerInfo
        {
            get { return Get(Activity.PlayerInfo); }
            set { Set(Activity.PlayerInfo, value);}
        }

        public bool Bank
        {
            get { return Get(Activity.Bank); }
            set { Set(Activity.Bank, value); }
        }

        public bool PvE
        {
            get { return Get(Activity.PvE); }
            set { Set(Activity.PvE, value); }
        }

        public bool Inventory
        {
            get { return Get(Activity.Inventory); }
            set { Set(Activity.Inventory, value); }
        }

        public bool Portal
        {
            get { return Get(Activity.Portal); }
            set { Set(Activity.Portal, value); }
        }

        public bool HeroesCollection
        {
            get { return Get(Activity.Heroes); }
            set { Set(Activity.Heroes, value); }
        }

        public bool PvP
        {
            get { return Get(Activity.PvP); }
            set { Set(Activity.PvP, value); }
        }

        public bool AvailablePvP
        {
            get { return Get(Activity.AvailablePvP); }
            set { Set(Activity.AvailablePvP, value); }
        }

        public bool All
        {
            // Returns true only when every flag is set. A null array gives false, while an empty
            // array gives true because the loop has nothing to reject.
            get
            { 
                if(unlocked == null)
                    return false;
                
                foreach(bool b in unlocked)
                    if(!b)
                        return false;
                
                return true;
            }
        }

        /// <summary>
        /// OR-merges per index up to the shorter length, so it can set flags but never clear them.
        /// For example, local [T,T,F,F] with incoming [F,F,T] gives [T,T,T,F]; indices past the
        /// shorter array keep their local value. A null local array is first replaced by an
        /// all-false one of the incoming length, so the result copies the incoming flags. Merge
        /// never saves by itself.
        /// </summary>
        public void Merge(Info info)
        {
            if(info == null || info.unlocked == null)
                return;

            if(unlocked == null)
                unlocked = new bool[info.unlocked.Length];
            
            int min = Mathf.Min(unlocked.Length, info.unlocked.Length);
            
            for(int i = 0; i < min; i++)
                unlocked[i] = unlocked[i] || info.unlocked[i];
        }

        public void OpenAll()
        {
            if(unlocked == null)
                return;

            // Sets every existing slot to true; activities beyond the array length stay locked
            // because Get range-checks.
            for(int i = 0, iMax = unlocked.Length; i < iMax; i++)
                unlocked[i] = true;

            if(GameActivities.info == this)
                GameActivities.Save();
        }
    }

    public static Info Current
    {
        get
        {
            // The static constructor already calls Load, so this reload only runs if a load left
            // info null.
            if(info == null)
                Load();

            return info;
        }
    }

    public static void ReceiveFromServer(string json)
    {
        // Reads the field directly rather than through Current, then saves explicitly because
        // Merge does not.
        info.Merge(global::Local.Manager.Deserialize<Info>(json));
        Save();
    }

    private static Info info = null;

    static GameActivities()
    {
        Load();
    }

    public static void Load()
    {
        string json = Match3.PlayerPrefs.GetString(PREFS_KEY);
        // An absent or empty stored string starts from the built-in defaults instead of
        // deserializing.
        if (string.IsNullOrEmpty(json))
        {
            info = new Info();
        }
        else
        {
            info = global::Local.Manager.Deserialize<Info>(json);
        }
    }

    public static void Save()
    {
        if (info != null)
        {
            Match3.PlayerPrefs.SetString(PREFS_KEY, global::Local.Manager.Serialize(info));
            Match3.PlayerPrefs.Save();
        }
    }

    public static void OpenAll()
    {
        // When Current is the shared instance, Info.OpenAll already saves, so the following Save
        // writes the same state a second time.
        Current.OpenAll();
        Save();
    }
}
