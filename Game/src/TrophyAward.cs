using System;
using UnityEngine;

/// <summary>
/// Per-trophy data filled by TrophyMenu and read when its hover popup is shown.
/// </summary>
public class TrophyAward : MonoBehaviour
{
    public String TrophyID { get; set; }
    public String TrophyRealIDName { get; set; }
    public String TrophyRealIDDesc { get; set; }
    public String TrophyRealIDUnlock { get; set; }
    public Int32 TrophyLevel { get; set; }
    /// <summary>
    /// Fraction from 0 to 1 used as the gold bar's x scale.
    /// </summary>
    public Single TrophyProgressPercent { get; set; }
    /// <summary>Determines if the trophy will have a value to show (has a progression)</summary>
    public Boolean HasProgress { get; set; }
    public Int32 currentValue { get; set; }
    public Int32 finalValue { get; set; }

    void Awake()
    {
        HasProgress = false;
        TrophyProgressPercent = 0f;
    }
}
