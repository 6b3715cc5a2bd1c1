using UnityEngine;

/// <summary>
/// When the villa is worth a visit: the profile's villa money (SaveData.VillaMoneyAmount) against
/// the costs in the villa balance, and the upgrades already bought (SaveData.VillaUpgrades,
/// lowercase name plus level).
/// </summary>
public class VillaMenu : MonoBehaviour
{
    /// <summary>
    /// True when the profile can pay for at least one upgrade that it has not bought and whose
    /// required upgrade it holds.
    /// </summary>
    public static bool HasEnoughMoneyForUpgrades()
    {
        SaveData profile = Singleton<SaveManager>.Instance.ProfileData;
        foreach (var row in Singleton<BalanceManager>.Instance.Villa)
        {
            BalanceManager.VillaData data = row.Value;
            if (data.UpgradeCost <= 0 || data.UpgradeCost > profile.VillaMoneyAmount)
            {
                continue;
            }
            if (!string.IsNullOrEmpty(data.UpgradeRequirement) && !profile.HasUpgrade(data.UpgradeRequirement.ToLower()))
            {
                continue;
            }
            if (!IsBought(profile, row.Key))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Whether the level summary leads to the villa: once, the first time the profile can afford
    /// an upgrade there. The visit is recorded in VillaFirstTime and saved.
    /// </summary>
    public static bool IsGotoVilla()
    {
        SaveData profile = Singleton<SaveManager>.Instance.ProfileData;
        if (!profile.VillaUnlocked || profile.VillaFirstTime || !HasEnoughMoneyForUpgrades())
        {
            return false;
        }
        profile.VillaFirstTime = true;
        Singleton<SaveManager>.Instance.SaveProfile();
        return true;
    }

    /// <summary>
    /// A piece counts as bought when the profile holds its id followed by a level.
    /// </summary>
    private static bool IsBought(SaveData profile, string id)
    {
        foreach (string key in profile.VillaUpgrades)
        {
            int level;
            if (key.Length > id.Length && key.StartsWith(id) &&
                int.TryParse(key.Substring(id.Length), System.Globalization.NumberStyles.None, null, out level))
            {
                return true;
            }
        }
        return false;
    }
}
