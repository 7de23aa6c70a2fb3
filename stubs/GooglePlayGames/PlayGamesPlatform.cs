// Stand-in for Google Play Games' PlayGamesPlatform (namespace GooglePlayGames). Play Games is not
// rebuilt here: the player is never authenticated, Authenticate calls back false.
using System;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        private static readonly PlayGamesPlatform s_Instance = new PlayGamesPlatform();

        public static PlayGamesPlatform Instance { get { return s_Instance; } }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
        }

        public static PlayGamesPlatform Activate()
        {
            return s_Instance;
        }

        public void Authenticate(Action<bool> callback)
        {
            callback(false);
        }
    }
}
