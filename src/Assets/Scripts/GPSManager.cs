using System;
using System.Collections.Generic;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>
/// Wraps Google Play Games for sign-in, leaderboards and achievements. Start activates the platform
/// when IsActive is set and signs in if IsAuthenticate asks for it. Reporting methods log and send
/// an analytics event first, then return early when not signed in; achievement ids are looked up in
/// ConfigManager.CONFIG_ACHIEVEMENTS by the enum's name. SyncAchievements copies the server's
/// completed and hidden states back into that config. Leaderboard ids come from LeaderBoards by
/// position: story score, power rating, net worth.
/// </summary>
public class GPSManager : SingletonGame<GPSManager>
{
    public bool IsActive;
    public bool IsAuthenticate;

    public List<string> LeaderBoards;

    // Use this for initialization
    void Start()
    {
        if (IsActive)
        {
            PlayGamesPlatform.Activate();

            if (IsAuthenticate && !PlayGamesPlatform.Instance.IsAuthenticated())
            {
                Authenticate(null);
            }
        }
    }

    void Authenticate(Action callback)
    {
        // The callback runs only on success; a failed sign-in does nothing further.
        Social.localUser.Authenticate((bool success) =>
        {
            if (success && callback != null)
            {
                callback();
            }
        });
    }

    public void AuthenticateAndShowLeaderBoard()
    {
        if (!PlayGamesPlatform.Instance.IsAuthenticated())
        {
            // Leaderboards open only after a successful sign-in.
            Authenticate(ShowAllLeaderBoard);
        }
        else
        {
            ShowAllLeaderBoard();
        }
    }

    public void ShowLeaderBoard(string leaderBoard)
    {
        PlayGamesPlatform.Instance.ShowLeaderboardUI(leaderBoard);
    }

    public void ShowAllLeaderBoard()
    {

        PlayGamesPlatform.Instance.ShowLeaderboardUI();

    }

    public void SetProgressAchievement(Achievement aId, float percent, Action callBackSuccess = null)
    {
        Debug.Log("PROCEED ACHIEVEMENT " + aId.ToString() + " percent " + percent);
        // The analytics event is sent even when the player is not signed in.
        Singleton<GoogleAnalyticManager>.Instance.ReportEvent(EventCategory.AchievementProceed,
            "achievement: " + aId.ToString() + "; progress: " + percent);
        if (!PlayGamesPlatform.Instance.IsAuthenticated())
        {
            return;
        }

        PlayGamesPlatform.Activate();
        // The config entry under the enum's name must exist and hold an "id" field with the Play
        // Games id.
        Social.ReportProgress(ConfigManager.CONFIG_ACHIEVEMENTS[aId.ToString()]["id"].ToString(),
            percent, (bool success) =>
            {
                if (success && callBackSuccess != null)
                {
                    callBackSuccess();
                }
            });
    }

    public void UnLockAchievement(Achievement aId, Action callBackSuccess = null)
    {
        Debug.Log("UNLOCK ACHIEVEMENT " + aId.ToString());
        Singleton<GoogleAnalyticManager>.Instance.ReportEvent(EventCategory.AchievementUnlocked,
            "achievement: " + aId.ToString());
        if (!PlayGamesPlatform.Instance.IsAuthenticated())
        {
            return;
        }

        PlayGamesPlatform.Activate();
        // Unlocking is reported as 100 percent progress.
        Social.ReportProgress(ConfigManager.CONFIG_ACHIEVEMENTS[aId.ToString()]["id"].ToString(),
            100f, (bool success) =>
            {
                if (success && callBackSuccess != null)
                {
                    callBackSuccess();
                }
            });
    }

    public void SyncAchievements(Action<bool> callbackFinish)
    {
        Debug.Log("SYNC ACHIEVEMENTS STARTS");
        // When not signed in it returns without calling callbackFinish.
        if (!PlayGamesPlatform.Instance.IsAuthenticated())
        {
            return;
        }

        PlayGamesPlatform.Activate();
        Social.LoadAchievements(achievements =>
        {
            // An empty result is reported to the caller as failure.
            if (achievements.Length > 0)
            {
                Debug.Log("Got " + achievements.Length + " achievement instances");
                string myAchievements = "My achievements:\n";
                int count = 0;
                foreach (IAchievement achievement in achievements)
                {
                    myAchievements += ("\t" + achievement.id + " " +
                                       achievement.percentCompleted + " " +
                                       achievement.completed + " " +
                                       achievement.lastReportedDate + "\n");
                    string cKey;
                    // achievementsKeys maps the Play Games id back to the config key.
                    cKey = ConfigManager.achievementsKeys[achievement.id];
                    // Counted as unlocked if flagged completed or at least 100 percent done.
                    ConfigManager.CONFIG_ACHIEVEMENTS[cKey]["isUnlocked"] = achievement.completed ||
                                                                            achievement.percentCompleted >= 100f;

                    ConfigManager.CONFIG_ACHIEVEMENTS[cKey]["isRevealed"] = !achievement.hidden;
                    count++;
                    // Stops after as many instances as the config holds: with 12 config entries at
                    // most 12 are processed.
                    if (count >= ConfigManager.CONFIG_ACHIEVEMENTS.Count)
                    {
                        break;
                    }
                }

                Debug.Log("SYNC ACHIEVEMENTS SUCCEEDS: " + myAchievements);
                callbackFinish(true);
            }
            else
            {
                Debug.Log("No achievements returned");
                callbackFinish(false);
            }
        });
    }

    public void ShowAchievementUI()
    {
        if (!PlayGamesPlatform.Instance.IsAuthenticated())
        {
            Authenticate(Social.ShowAchievementsUI);
        }
        else
        {
            Social.ShowAchievementsUI();
        }
    }

    public void PutScore(long score, string leaderBoard)
    {
        Debug.Log("PUT SCORE: " + score + "; board: " + leaderBoard);
        if (!PlayGamesPlatform.Instance.IsAuthenticated())
        {
            return;
        }

        PlayGamesPlatform.Activate();
        // The success flag of the score report is ignored.
        Social.ReportScore(score,
            leaderBoard,
            success => { });
    }

    public void PutStoryScore()
    {
        // Story score and net worth are rounded to whole numbers: 1234.6 is sent as 1235;
        // LeaderBoards must hold at least three ids.
        PutScore((long) Mathf.Round(ConfigManager.GetStoryScore()), LeaderBoards[0]);
    }

    public void PutPowerRating()
    {
        PutScore(ConfigManager.GetPowerRating(), LeaderBoards[1]);
    }

    public void PutNetWorth()
    {
        PutScore((long) Mathf.Round(ConfigManager.GetNetWorth()), LeaderBoards[2]);
    }
}
