// Stand-in for Google Play Games' PlayGamesClientConfiguration and its Builder (GooglePlayGames.BasicApi).
// Play Games is not rebuilt here: the chosen options have nothing to switch on.
namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        public class Builder
        {
            public Builder EnableSavedGames()
            {
                return this;
            }

            public Builder RequestIdToken()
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
