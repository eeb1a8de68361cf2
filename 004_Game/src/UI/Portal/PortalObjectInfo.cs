namespace UI.Portal
{
    /// <summary>
    /// One thing the portal gave: a hero or an item, with the image the portal screen shows for it.
    /// </summary>
    public class PortalObjectInfo
    {
        public string ImagePath { get; private set; }

        public bool IsItem { get; private set; }

        public Game.Settings.HeroSettings BaseHeroInfo { get; private set; }

        public Game.Settings.ItemSettings ItemInfo { get; private set; }

        public PortalObjectInfo(Game.Settings.HeroSettings baseHeroInfo, Game.Settings.ItemSettings itemInfo, string imagePath)
        {
            IsItem = itemInfo != null;
            ImagePath = imagePath;
            BaseHeroInfo = baseHeroInfo;
            ItemInfo = itemInfo;
        }
    }
}
