// Stand-in for the Google sign-in library (GooglePlayGames, GooglePlayGames.BasicApi): never signed in.
using System;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public Builder RequestServerAuthCode(bool forceRefresh)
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

namespace GooglePlayGames
{
    using GooglePlayGames.BasicApi;

    /// <summary>
    /// Never signed in: Authenticate answers (false, reason) at once, no auth code is given and
    /// SignOut does nothing.
    /// </summary>
    public class PlayGamesPlatform
    {
        private const string NotSignedInReason = "Sign-in is not available on this platform";

        private static PlayGamesPlatform instance;

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (instance == null)
                    instance = new PlayGamesPlatform();
                return instance;
            }
        }

        /// <summary>
        /// The configuration is dropped, whereas the real library keeps it for the client that
        /// Activate creates; so requested auth codes and ID tokens have no effect here.
        /// </summary>
        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
        }

        /// <summary>
        /// Does not set Social.Active, unlike the real Activate.
        /// </summary>
        public static PlayGamesPlatform Activate()
        {
            if (DebugLogEnabled)
                UnityEngine.Debug.Log("PlayGamesPlatform: activated");
            return Instance;
        }

        public bool IsAuthenticated()
        {
            return false;
        }

        public void Authenticate(Action<bool, string> callback)
        {
            Authenticate(callback, false);
        }

        public void Authenticate(Action<bool, string> callback, bool silent)
        {
            if (DebugLogEnabled)
                UnityEngine.Debug.Log("PlayGamesPlatform: Authenticate (silent " + silent + "): not signed in");
            if (callback != null)
                callback(false, NotSignedInReason);
        }

        public string GetUserDisplayName()
        {
            return string.Empty;
        }

        public string GetServerAuthCode()
        {
            return null;
        }

        public void GetAnotherServerAuthCode(bool reAuthenticate, Action<string> callback)
        {
            if (callback != null)
                callback(null);
        }

        public void SignOut()
        {
        }
    }
}
