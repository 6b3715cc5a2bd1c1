using UnityEngine;

/// <summary>
/// The button over a villa piece that opens its purchase. VillaGui sets the click handlers; what
/// a click buys, and whether the profile can pay for it, is decided there.
/// </summary>
public class VillaUpgradeBuyButton : GuiBehavior
{
    private VillaUpgradeElement m_Upgrade;

    /// <summary>
    /// Setting the piece puts the button under it, at its place and just in front of it, so
    /// VillaGui finds the button again among the piece's children.
    /// </summary>
    public VillaUpgradeElement Upgrade
    {
        get { return m_Upgrade; }
        set
        {
            m_Upgrade = value;
            Vector3 pos = m_Upgrade.transform.position;
            transform.parent = m_Upgrade.transform;
            transform.position = new Vector3(pos.x, pos.y, pos.z - 1f);
        }
    }

    public void show(bool isTrue)
    {
        gameObject.SetActive(isTrue);
    }
}
