// Stand-in for the Unity engine API: Social with the engine's local platform (achievements and scores in memory).
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
    }

    public interface IAchievement
    {
        void ReportProgress(Action<bool> callback);
        string id { get; set; }
        double percentCompleted { get; set; }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        sealed class LocalUser : ILocalUser
        {
            public bool authenticated { get; set; }
            public string id { get { return "1000"; } }

            /// <summary>
            /// Always succeeds at once and calls back with true, whereas a real platform's
            /// authentication can fail and report false.
            /// </summary>
            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                if (callback != null) callback(true);
            }
        }

        sealed class Achievement : IAchievement
        {
            public string id { get; set; }
            public double percentCompleted { get; set; }
            public void ReportProgress(Action<bool> callback) { Social.ReportProgress(id, percentCompleted, callback); }
        }

        static LocalUser user = new LocalUser();
        static readonly Dictionary<string, double> achievements = new Dictionary<string, double>();
        static readonly Dictionary<string, List<long>> scores = new Dictionary<string, List<long>>();

        internal static void Clear()
        {
            user = new LocalUser();
            achievements.Clear();
            scores.Clear();
        }

        static bool Verify()
        {
            if (user.authenticated) return true;
            Debug.LogWarning("Local user is not authenticated");
            return false;
        }

        public static ILocalUser localUser { get { return user; } }

        public static IAchievement CreateAchievement() { return new Achievement(); }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (!Verify()) { if (callback != null) callback(false); return; }
            achievements[achievementID] = progress;
            if (callback != null) callback(true);
        }

        public static void LoadAchievements(Action<IAchievement[]> callback)
        {
            if (!Verify()) return;
            var list = new List<IAchievement>();
            foreach (var kv in achievements) list.Add(new Achievement { id = kv.Key, percentCompleted = kv.Value });
            if (callback != null) callback(list.ToArray());
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!Verify()) { if (callback != null) callback(false); return; }
            List<long> list;
            if (!scores.TryGetValue(board, out list)) scores[board] = list = new List<long>();
            list.Add(score);
            if (callback != null) callback(true);
        }

        public static void ShowAchievementsUI()
        {
            Console.WriteLine("[Achievements]");
            foreach (var kv in achievements) Console.WriteLine("  " + kv.Key + " " + kv.Value + "%");
        }

        public static void ShowLeaderboardUI()
        {
            Console.WriteLine("[Leaderboards]");
            foreach (var kv in scores) {
                long best = long.MinValue;
                foreach (long s in kv.Value) best = Math.Max(best, s);
                Console.WriteLine("  " + kv.Key + " best " + best + " (" + kv.Value.Count + " reported)");
            }
        }
    }
}
