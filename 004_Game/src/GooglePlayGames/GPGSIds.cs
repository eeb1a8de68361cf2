#pragma warning disable 1591

namespace GooglePlayGames
{
    /// <summary>
    /// Const values are compiled into each caller, so callers must be rebuilt after an edit.
    /// </summary>
    public static class GPGSIds
    {
        public const string achievement_stone_salvation = "ACHIEVEMENT_ID_STONE_SALVATION";
        public const string achievement_slaughterer_of_skeletons = "ACHIEVEMENT_ID_SLAUGHTERER_OF_SKELETONS";
        public const string achievement_city_conqueror = "ACHIEVEMENT_ID_CITY_CONQUEROR";
        public const string achievement_savior_of_souls = "ACHIEVEMENT_ID_SAVIOR_OF_SOULS";
        public const string achievement_robotic_riot = "ACHIEVEMENT_ID_ROBOTIC_RIOT";
        public const string achievement_reaper_of_the_ridge = "ACHIEVEMENT_ID_REAPER_OF_THE_RIDGE";
        public const string achievement_pillage_and_plunder = "ACHIEVEMENT_ID_PILLAGE_AND_PLUNDER";
        public const string achievement_destroyer_of_demons = "ACHIEVEMENT_ID_DESTROYER_OF_DEMONS";
        public const string achievement_victory_in_the_village = "ACHIEVEMENT_ID_VICTORY_IN_THE_VILLAGE";
        public const string achievement_master_of_the_marshes = "ACHIEVEMENT_ID_MASTER_OF_THE_MARSHES";
    }
}
