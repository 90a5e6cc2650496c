// Stand-in for Google Play Games sign-in and leaderboards (sign-in service, plain stand-in): signs in unless told to refuse, keeps each board's best.
using System;
using System.Collections.Generic;
using UnityEngine;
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
    public class PlayGamesPlatform : ISocialPlatform, ILocalUser
    {
        /// <summary>Set by a test to make sign-in fail.</summary>
        public static bool RefuseSignIn;
        /// <summary>Each board's best reported score.</summary>
        private static readonly Dictionary<string, long> Boards = new Dictionary<string, long>();
        public static PlayGamesPlatform Instance { get; private set; }

        /// <summary>
        /// The configuration is ignored here.
        /// </summary>
        public static void InitializeInstance(BasicApi.PlayGamesClientConfiguration configuration) => Instance = new PlayGamesPlatform();

        public static PlayGamesPlatform Activate()
        {
            Instance ??= new PlayGamesPlatform();
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser => this;

        public void Authenticate(Action<bool> callback)
        {
            Debug.Log("[PlayGames] Authenticate " + (RefuseSignIn ? "refused" : "signed in"));
            // Answers at once, inside the call, whereas the real sign-in answers later, when the
            // Play Games service replies.
            callback(!RefuseSignIn);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            Boards[board] = Math.Max(score, Boards.TryGetValue(board, out var best) ? best : 0);
            Debug.Log($"[PlayGames] ReportScore {score} {board}");
            callback(true);
        }

        public void ShowLeaderboardUI(string board) =>
            Debug.Log($"[PlayGames] Leaderboard {board}: best {(Boards.TryGetValue(board, out var best) ? best : 0)}");

        internal static void Clear()
        {
            RefuseSignIn = false;
            Boards.Clear();
            Instance = null;
        }
    }
}
