// Stand-in for the Google Play Games plugin's client configuration and its builder. The platform
// stand-in signs no one in, so the configuration holds nothing.
namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        private PlayGamesClientConfiguration()
        {
        }

        public class Builder
        {
            public Builder EnableSavedGames()
            {
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }
}
