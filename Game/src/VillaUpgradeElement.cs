using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One piece of the villa that can be bought, with its variants (Upgrades). Level 0 means not
/// bought; level n shows variant n-1. The profile records a bought piece as its lowercase name
/// plus level (e.g. "villaupgarage2"), which VillaGui writes; the level is read back from there
/// when the piece wakes.
/// </summary>
public class VillaUpgradeElement : MonoBehaviour
{
    private static List<VillaUpgradeElement> s_AllUpgrades = new List<VillaUpgradeElement>();

    public static List<VillaUpgradeElement> AllUpgrades
    {
        get { return s_AllUpgrades; }
    }

    [SerializeField]
    private GameObject[] m_Upgrades = new GameObject[0];

    public float m_FadeTime = 0.5f;

    private int m_UpgradeLevel;

    public GameObject[] Upgrades
    {
        get { return m_Upgrades; }
    }

    /// <summary>
    /// The piece's row of the villa balance, found by its object name.
    /// </summary>
    public BalanceManager.VillaData Data
    {
        get { return Singleton<BalanceManager>.Instance.GetVillaData(gameObject); }
    }

    /// <summary>
    /// Setting it changes only this piece; the profile is written by the caller.
    /// </summary>
    public int UpgradeLevel
    {
        get { return m_UpgradeLevel; }
        set { m_UpgradeLevel = value; }
    }

    public string FixWindowName { get; set; }

    /// <summary>
    /// Name of the piece whose level this one follows; set by VillaGui from the controllers'
    /// UpgradeControlling lists.
    /// </summary>
    public string ControlledBy { get; set; }

    public bool IsControlled
    {
        get { return !string.IsNullOrEmpty(ControlledBy); }
    }

    public bool HasChoice
    {
        get { return Data.UpgradeIsChoice; }
    }

    public bool IsBought
    {
        get { return m_UpgradeLevel > 0; }
    }

    /// <summary>
    /// A bought piece with a choice of variants can be switched to another variant for free.
    /// </summary>
    public bool IsChangeable
    {
        get { return IsBought && HasChoice; }
    }

    private void Awake()
    {
        s_AllUpgrades.Add(this);
        m_UpgradeLevel = ReadSavedLevel();
    }

    private void OnDestroy()
    {
        s_AllUpgrades.Remove(this);
    }

    /// <summary>
    /// Shows the variant of the given level and fades the others out. At level 0 no variant shows,
    /// unless the balance makes the first one visible by default.
    /// </summary>
    public void fadeInUpgrade(int level)
    {
        for (int i = 0; i < m_Upgrades.Length; i++)
        {
            bool visible = (i == level - 1) || (level == 0 && i == 0 && Data.UpgradeDefaultVisibility);
            Utils.LeanFadeTo(m_Upgrades[i], visible ? 1f : 0f, m_FadeTime);
        }
    }

    /// <summary>
    /// Ends a preview: the piece shows its own level again.
    /// </summary>
    public void fadeOutUpgrade()
    {
        fadeInUpgrade(m_UpgradeLevel);
    }

    /// <summary>
    /// The highest level the profile holds for this piece; a key counts only when the name is
    /// followed by digits alone, so "villauphousebase" does not take "villauphousebaseroof1".
    /// </summary>
    private int ReadSavedLevel()
    {
        string prefix = name.ToLower();
        int level = 0;
        foreach (string key in Singleton<SaveManager>.Instance.ProfileData.VillaUpgrades)
        {
            if (key.Length <= prefix.Length || !key.StartsWith(prefix))
            {
                continue;
            }
            int keyLevel;
            string digits = key.Substring(prefix.Length);
            if (int.TryParse(digits, System.Globalization.NumberStyles.None, null, out keyLevel) && keyLevel > level)
            {
                level = keyLevel;
            }
        }
        return level;
    }
}
