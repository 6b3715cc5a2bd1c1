/*
 * Wraps Unity's Social API behind build flags: most entry points return early unless social
 * features are enabled, and achievement calls also need the trophies flag. Awake reads the store
 * name from gameconfig and creates two achievement queues; TrySynchronizeAchievements drains one
 * queue through ReportAchievement and then refills it from the other, which PostReportAchievements
 * fills with failed reports. IsProcessingInternalRequest marks a login in flight and gates
 * ShowAchievementUI. CheckLogin runs a callback at once for an authenticated user, otherwise
 * starts LogIn with it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class SocialManager : Singleton<SocialManager>
{
    private string m_GameConfigFilepath;

    public bool IsGoogle = false;
    public bool IsAmazon = false;
    public bool IsProgressive = false;
    
    /// <summary>
    /// Ids waiting for the next sync pass; m_AchievementsToCopy holds failed reports until a pass
    /// moves them here.
    /// </summary>
    private Queue<string> m_AchievementsToUnlock;
    private Queue<string> m_AchievementsToCopy;

    public bool IsProcessingInternalRequest;

    public override void Awake()
    {
        base.Awake();

        // Returning here leaves both store flags false and both queues unset.
        if (!BuildConfig.ENABLE_SOCIAL_FEATURES)
            return;

        m_GameConfigFilepath = "gameconfig";
        LoadStoreID();

        m_AchievementsToUnlock = new Queue<string>();
        m_AchievementsToCopy = new Queue<string>();
    }

    private void LoadStoreID()
    {
        // === READING GAME CONFIG ===
        TextAsset config = null;
        XDocument configXML = null;
        config = Resources.Load(m_GameConfigFilepath) as TextAsset;
        if (config != null)
        {
             configXML = XDocument.Parse(config.text);
        }
        // A missing StoreName element clears both flags; an unrecognised name leaves them at their
        // false defaults.
        if (configXML.Root.Element("StoreName") == null)
        {
            IsAmazon = false;
            IsGoogle = false;
        }
        else
        {
            string elem = configXML.Root.Element("StoreName").Value;

            if (elem == "amazon")
            {
                IsAmazon = true;
            }

            else if (elem == "google")
            {
                IsGoogle = true;
            }
        }
        
    }

    private void Start()
    {
        if (!BuildConfig.ENABLE_SOCIAL_FEATURES)
            return;
    }

    public void LogIn(Action callback = null)
    {
        if (!BuildConfig.ENABLE_SOCIAL_FEATURES)
            return;

        IsProcessingInternalRequest = true;
        // On success the busy flag is cleared ten seconds later by StopProcessing through Invoke
        // and the callback runs at once; on failure the flag clears immediately and the callback
        // is dropped.
        Social.localUser.Authenticate(success =>
        {
            if (success)
            {
                Debug.Log("Authentication successful");
                string userInfo = "Username: " + Social.localUser.userName +
                    "\nUser ID: " + Social.localUser.id +
                    "\nIsUnderage: " + Social.localUser.underage;
                Debug.Log(userInfo);
                Invoke("StopProcessing", 10);
                if (callback != null)
                    callback();
            }
            else
            {
                IsProcessingInternalRequest = false;
                Debug.Log("Authentication failed");
            }
        });
    }

    private void StopProcessing()
    {
        IsProcessingInternalRequest = false;
    }

    public void ProcessAuthentication(bool success)
    {
        IsProcessingInternalRequest = false;
        if (success)
        {
            Debug.Log("Authenticated, checking achievements");
        }
        else
        {
            Debug.Log("Failed to authenticate");
        }
    }

    /// <summary>
    /// Only starts a sync pass when withSynchro is true; TrySynchronizeAchievements passes false,
    /// which keeps the two methods from calling each other endlessly.
    /// </summary>
    public void ReportAchievement(string id, double progress, bool withSynchro = true)
    {
        if (!BuildConfig.ENABLE_SOCIAL_FEATURES || !BuildConfig.ENABLE_TROPHIES)
            return;
        

        if (withSynchro)
            TrySynchronizeAchievements();
    }

    public void PostReportAchievements(bool reportSuccesfull, string id)
    {
        if (!reportSuccesfull)
        {
            m_AchievementsToCopy.Enqueue(id);
        }
    }

    /// <summary>
    /// Drains the unlock queue, reporting each id at progress 100, then moves every failed id into
    /// it for the next pass; for example unlock [a, b] and copy [c] end as unlock [c] and copy
    /// empty.
    /// </summary>
    public void TrySynchronizeAchievements()
    {
        if (!BuildConfig.ENABLE_SOCIAL_FEATURES || !BuildConfig.ENABLE_TROPHIES)
            return;

        while (m_AchievementsToUnlock.Count > 0)
        {
            string id = m_AchievementsToUnlock.Dequeue();
            ReportAchievement(id, 100, false);
        }
        m_AchievementsToUnlock.Clear();

        while (m_AchievementsToCopy.Count > 0)
        {
            string id = m_AchievementsToCopy.Dequeue();
            m_AchievementsToUnlock.Enqueue(id);
        }
    }

    public void TrySynchronizeAllAchievements()
    {
        if (!BuildConfig.ENABLE_SOCIAL_FEATURES || !BuildConfig.ENABLE_TROPHIES)
            return;

        // Needs a selected player; every trophy at level 3 is reported, each with its own sync
        // pass.
        if(Singleton<SaveManager>.Instance.CurrentPlayer != null && Singleton<SaveManager>.Instance.CurrentPlayer != string.Empty)
        {
            foreach (string id in Singleton<SaveManager>.Instance.ProfileData.TrophyBaseBIN.Keys)
            {
                if (Singleton<SaveManager>.Instance.ProfileData.GetTrophyLevel(id) == 3)
                {
                    ReportAchievement(id, 100, true);
                }
            }
        }
    }

    public void ReportLeaderboard(string levelID, int score)
    {
        if (!BuildConfig.ENABLE_SOCIAL_FEATURES)
            return;
    }

    private void SuccessCheckReportLeaderboard(bool result)
    {
        if (result)
        {
            Debug.Log("Score reported successfully!");
        }
        else
        {
            Debug.Log("Score failed to report!");
        }
    }

    /// <summary>
    /// Returns true only when the callback ran at once; false covers social features off, no local
    /// user, and a login just started, in which case LogIn runs the callback later if it succeeds.
    /// </summary>
    public bool CheckLogin(Action callback)
    {
        if (!BuildConfig.ENABLE_SOCIAL_FEATURES)
            return false;

            if (Social.localUser != null && Social.localUser.authenticated)
            {
                callback();
                return true;
            }
            else if (Social.localUser == null)
            {
                Debug.Log("User is null");
                return false;
            }
            else if (!Social.localUser.authenticated)
            {
                LogIn(callback);
                return false;
            }
        return false;
    }

    public void ShowAchievementUI()
    {
        if (!BuildConfig.ENABLE_SOCIAL_FEATURES || !BuildConfig.ENABLE_TROPHIES)
            return;

        // Skipped while a login is still marked in flight, so a repeat tap does not start a second
        // one.
        if (!IsProcessingInternalRequest)
        {
            CheckLogin(() =>
            {
                TrySynchronizeAchievements();
                Social.ShowAchievementsUI();
            });
        }
    }

    public void ShowLeaderbordUI()
    {
        if (!BuildConfig.ENABLE_SOCIAL_FEATURES)
            return;

        CheckLogin(() =>
        {
                Social.ShowLeaderboardUI();
        });
    }
}
