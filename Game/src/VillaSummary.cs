using UnityEngine;

/// <summary>
/// The panel that shows the profile's villa money on the map and in the villa.
/// </summary>
public class VillaSummary : MonoBehaviour
{
    private int m_Cash;

    public int Cash
    {
        get { return m_Cash; }
        set
        {
            m_Cash = value;
            TMPro.TextMeshPro text = GetComponentInChildren<TMPro.TextMeshPro>();
            if (text != null)
            {
                text.text = m_Cash.ToString();
            }
        }
    }

    private void Start()
    {
        Initialize();
    }

    /// <summary>
    /// Reads the money again from the current profile.
    /// </summary>
    public void Initialize()
    {
        // The menu scene also opens before any profile exists.
        SaveData profile = Singleton<SaveManager>.Instance.ProfileData;
        Cash = profile != null ? profile.VillaMoneyAmount : 0;
    }

    public void show(bool isTrue)
    {
        gameObject.SetActive(isTrue);
    }
}
