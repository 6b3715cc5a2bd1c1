using UnityEngine;

/// <summary>
/// How ready the villa is for the wedding: the number of bought upgrades that the villa balance
/// marks with UpgradeWeddingReadiness, kept in the profile's TrophyWeddingReadinesCount. The
/// count is shown as the frame of a FrameAssist under this object, when there is one.
/// </summary>
public class WeddingReadiness : MonoBehaviour
{
    private int m_Count;
    private int m_Total;

    /// <summary>
    /// True once every wedding upgrade of the balance is bought.
    /// </summary>
    public bool isWedding
    {
        get { return m_Total > 0 && m_Count >= m_Total; }
    }

    private void Awake()
    {
        Initialize();
    }

    /// <summary>
    /// Reads the count again from the current profile.
    /// </summary>
    public void Initialize()
    {
        m_Total = 0;
        foreach (BalanceManager.VillaData data in Singleton<BalanceManager>.Instance.Villa.Values)
        {
            if (data.UpgradeWeddingReadiness)
            {
                m_Total++;
            }
        }
        // The menu scene also opens before any profile exists.
        SaveData profile = Singleton<SaveManager>.Instance.ProfileData;
        m_Count = profile != null ? profile.TrophyData.TrophyWeddingReadinesCount : 0;
        ShowCount();
    }

    /// <summary>
    /// Counts one more wedding upgrade bought. The caller saves the profile.
    /// </summary>
    public void AddNewUpgrade()
    {
        Singleton<SaveManager>.Instance.ProfileData.TrophyData.TrophyWeddingReadinesCount += 1;
        m_Count = Singleton<SaveManager>.Instance.ProfileData.TrophyData.TrophyWeddingReadinesCount;
        ShowCount();
    }

    private void ShowCount()
    {
        FrameAssist frames = GetComponentInChildren<FrameAssist>();
        if (frames != null)
        {
            frames.Frame = m_Count;
        }
    }
}
