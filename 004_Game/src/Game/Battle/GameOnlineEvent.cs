namespace Game.Battle
{
    /// <summary>
    /// A game event's battle (big boss, invasion) on the session server: the PvP battle with the
    /// event's settings, which give the enemy its damage bonus and the vulnerable hero classes.
    /// </summary>
    public sealed class GameOnlineEvent : GameOnlinePvP
    {
        public GameOnlineEvent(bool useBot, Settings.EventSettings eventInfo) : base(useBot)
        {
            EventInfo = eventInfo;
        }

        public Settings.EventSettings EventInfo { get; private set; }
    }
}
