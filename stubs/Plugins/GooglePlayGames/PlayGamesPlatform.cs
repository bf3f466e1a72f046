// Stand-in for Google Play Games' PlayGamesPlatform: no sign-in service is reached; the local player signs in at once, reports are kept in memory.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        static PlayGamesPlatform instance;

        readonly PlayGamesLocalUser user;
        readonly Dictionary<string, PlayGamesAchievement> achievements = new Dictionary<string, PlayGamesAchievement>();
        readonly Dictionary<string, long> scores = new Dictionary<string, long>();
        bool signedIn;

        PlayGamesPlatform()
        {
            user = new PlayGamesLocalUser(this);
        }

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (instance == null) instance = new PlayGamesPlatform();
                return instance;
            }
        }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser
        {
            get { return user; }
        }

        public bool IsAuthenticated()
        {
            return signedIn;
        }

        /// <summary>
        /// This stub signs in at once and always reports success, while the real platform goes
        /// through the Play Games service, where sign-in can fail or be cancelled.
        /// </summary>
        internal void SignIn(Action<bool> callback)
        {
            signedIn = true;
            Debug.Log("Play Games: signed in as " + user.userName);
            if (callback != null) callback(true);
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (!signedIn || string.IsNullOrEmpty(achievementID))
            {
                if (callback != null) callback(false);
                return;
            }
            PlayGamesAchievement achievement;
            if (!achievements.TryGetValue(achievementID, out achievement))
            {
                achievement = new PlayGamesAchievement(achievementID);
                achievements.Add(achievementID, achievement);
            }
            achievement.Report(progress);
            if (callback != null) callback(true);
        }

        public void LoadAchievements(Action<IAchievement[]> callback)
        {
            IAchievement[] result = new IAchievement[achievements.Count];
            int i = 0;
            foreach (PlayGamesAchievement achievement in achievements.Values)
            {
                result[i++] = achievement;
            }
            if (callback != null) callback(result);
        }

        /// <summary>
        /// This stub keeps scores in memory, holds only the highest per board and loses them on
        /// exit, while the real call submits them to the service.
        /// </summary>
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!signedIn || string.IsNullOrEmpty(board))
            {
                if (callback != null) callback(false);
                return;
            }
            long best;
            if (!scores.TryGetValue(board, out best) || score > best)
            {
                scores[board] = score;
            }
            if (callback != null) callback(true);
        }

        /// <summary>
        /// This only logs, while the real call opens the achievements screen.
        /// </summary>
        public void ShowAchievementsUI()
        {
            Debug.Log("Play Games: achievements UI (" + achievements.Count + " reported)");
        }

        public void ShowLeaderboardUI()
        {
            Debug.Log("Play Games: leaderboards UI");
        }

        public void ShowLeaderboardUI(string leaderboardId)
        {
            long best;
            scores.TryGetValue(leaderboardId ?? string.Empty, out best);
            Debug.Log("Play Games: leaderboard UI " + leaderboardId + " (best " + best + ")");
        }
    }

    public class PlayGamesLocalUser : ILocalUser
    {
        readonly PlayGamesPlatform platform;

        internal PlayGamesLocalUser(PlayGamesPlatform platform)
        {
            this.platform = platform;
        }

        public string userName
        {
            // The name is fixed in this stub, while the real local user's name comes from the
            // signed-in account.
            get { return "Player"; }
        }

        public bool authenticated
        {
            get { return platform.IsAuthenticated(); }
        }

        public void Authenticate(Action<bool> callback)
        {
            platform.SignIn(callback);
        }
    }

    public class PlayGamesAchievement : IAchievement
    {
        double percent;
        DateTime reportedAt;

        internal PlayGamesAchievement(string id)
        {
            this.id = id;
        }

        internal void Report(double progress)
        {
            percent = Math.Max(percent, Math.Min(100.0, progress));
            reportedAt = DateTime.Now;
        }

        public string id { get; set; }

        public double percentCompleted
        {
            get { return percent; }
            set { percent = value; }
        }

        public bool completed
        {
            get { return percent >= 100.0; }
        }

        public bool hidden
        {
            get { return false; }
        }

        public DateTime lastReportedDate
        {
            get { return reportedAt; }
        }
    }
}
