// Stand-in for the sign-in service's plug-in (GooglePlayGames, GooglePlayGames.BasicApi). There is
// no service here: the account is a setting, the environment variables PLAY_GAMES_USER (its name)
// and PLAY_GAMES_AVATAR_URL (its picture, may be empty). Sign-in fails when no name is set.
using System;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        class LocalUser : ILocalUser
        {
            public bool authenticated { get; set; }
            public string userName { get; set; }
        }

        readonly LocalUser user = new LocalUser();

        public static PlayGamesPlatform Instance { get; private set; }
        public ILocalUser localUser => user;

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            Instance = new PlayGamesPlatform();
        }

        public static PlayGamesPlatform Activate() => Instance;

        public void Authenticate(Action<bool> callback, bool silent)
        {
            string name = Environment.GetEnvironmentVariable("PLAY_GAMES_USER");
            user.authenticated = !string.IsNullOrEmpty(name);
            user.userName = user.authenticated ? name : "";
            callback(user.authenticated);
        }

        public string GetUserImageUrl() => Environment.GetEnvironmentVariable("PLAY_GAMES_AVATAR_URL") ?? "";
    }
}
