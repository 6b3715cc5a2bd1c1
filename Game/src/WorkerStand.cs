/*
 * Manages a worker stand that is built and then upgraded up to the current level's stand limit. It
 * toggles build and upgrade icons, changes subtype per level, and on each finished build adds a
 * worker head and counts toward trophies.
 */
using UnityEngine;

public class WorkerStand : Creaturestand {

    public GameObject m_UpgradeIcon;

    protected override void Start() {

        Utils.SetVisible(m_UpgradeIcon, false);
        m_WorkerName = "Worker";
        m_WorkerType = HumanResourceType.Worker;
        m_HomeObject = this.GetComponent<HomeObject>();
        SetFrame((int)0);
        setLevel(0, true);
        // The max level is assigned before and after base.Start, so the current level's value is
        // what remains after base.Start runs.
        m_maxLevel = Singleton<LevelManager>.Instance.CurrentLevel.WorkerStandLev;
        base.Start();
        m_maxLevel = Singleton<LevelManager>.Instance.CurrentLevel.WorkerStandLev;
    }

    public override bool IsDamageable() {

        return false;
    }


    protected override void OnActionFinish() {
        base.OnActionFinish();
        // A head is added for the most recently added inhabitant.
        m_HomeObject.AddHead(m_inhabitants[m_inhabitants.Count - 1], "worker");
        SaveData savedata = Singleton<SaveManager>.Instance.ProfileData;
        savedata.TrophyData.TrophyWorkerStandCount += 1;
        Singleton<SocialManager>.Instance.ReportAchievement("trophyRealWorkerStand", 1.0, true);
        // Trophy tiers unlock only when the count equals exactly 1, 10 or 25.
        switch (savedata.TrophyData.TrophyWorkerStandCount) {
            case 1:
                savedata.UnlockTrophy("trophyRealWorkerStand", 1);
                break;
            case 10:
                savedata.UnlockTrophy("trophyRealWorkerStand", 2);
                break;
            case 25:
                savedata.UnlockTrophy("trophyRealWorkerStand", 3);
                break;
        }
    }

    protected override void OnLevelFinished() {
        base.OnLevelFinished();
        m_HomeObject.HideAllHeads();
    }
    public override bool isDead() {
        // "Dead" here means the stand is still below its max level.
        return this.m_level < this.m_maxLevel;
    }

    protected override void setLevel(int level, bool init) {
        base.setLevel(level, init);
        if (level > 0) {
            Utils.SetVisible(m_BuildIcon, false);

            if (m_level < m_maxLevel) {
                Utils.SetVisible(m_UpgradeIcon, true);
            } else {
                Utils.SetVisible(m_UpgradeIcon, false);
            }

            if (isDead()) {

                // While upgradable, the stand switches to the original balance id plus the next
                // level number. At level 1 an id "Stand" becomes "Stand2".
                base.switchSubType(m_originalBalanceID + (level + 1).ToString(), false, false);
                Utils.SetVisible(m_BuildIcon, true);

            } else {
                Utils.SetVisible(m_BuildIcon, false);

            }
        } else {
            Utils.SetVisible(m_BuildIcon, true);
            Utils.SetVisible(m_UpgradeIcon, false);
        }
    }
}
