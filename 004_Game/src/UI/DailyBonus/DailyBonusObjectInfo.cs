/*
 * Holds one entry of a daily bonus reward for display: its type, the settings object or amount
 * that goes with that type, and an image path.
 */
namespace UI.DailyBonus
{
    public class DailyBonusObjectInfo
    {
        public string ImagePath { get; private set; }

        public Game.Settings.HeroSettings BaseHeroInfo { get; private set; }

        public Game.Settings.ItemSettings ItemInfo { get; private set; }

        public Game.Settings.TreasureChestSettings ChestInfo { get; private set; }

        public DailyBonusObjectType Type { get; private set; }

        public int Gold { get; private set; }

        public int Glory { get; private set; }

        public int Diamond { get; private set; }

        /// <summary>
        /// DailyBonusNetwork fills only the member that matches Type and leaves the other settings
        /// null and the other amounts 0. It passes an empty ImagePath for chests and currencies.
        /// </summary>
        public DailyBonusObjectInfo(DailyBonusObjectType type, Game.Settings.HeroSettings baseHeroInfo, Game.Settings.ItemSettings itemInfo, Game.Settings.TreasureChestSettings chestInfo, int gold, int glory, int diamond, string imagePath)
        {
            Type = type;
            ImagePath = imagePath;
            BaseHeroInfo = baseHeroInfo;
            ItemInfo = itemInfo;
            ChestInfo = chestInfo;
            Gold = gold;
            Glory = glory;
            Diamond = diamond;
        }
    }
}
