/*
 * An obstacle with a separate front sprite that is kept on the same frame as the main sprite and
 * moved to the Particle sorting layer once past frame 0. Finishing its action counts toward a
 * glider trophy. It reports percent progress on progressive platforms and unlocks tiers at 1, 10
 * and 25.
 */
using UnityEngine;

public class Glidershack : Obstacle
{
    public GameObject m_Front;

    protected override void Start()
    {
        base.Start();
        m_Front.SetActive(true);

        // At frame 0 the front sprite keeps its own sorting layer.
        if (m_FrameAssist.Frame > 0)
            m_Front.GetComponent<SpriteRenderer>().sortingLayerName = "Particle";

        m_Front.GetComponent<FrameAssist>().Frame = m_FrameAssist.Frame;
    }

    public override void Load(StateContext ctx)
    {
        base.Load(ctx);
        if (!isDead())
        {
            m_Front.GetComponent<FrameAssist>().Frame = m_FrameAssist.Frame;
        }
    }

	protected override void OnActionFinish()
	{
		base.OnActionFinish();
		SaveData saveData = SaveManager.Instance.ProfileData;
   		saveData.TrophyData.TrophyGlidershackCount++;

		SocialManager socialManager = SocialManager.Instance;
		if (SocialManager.Instance.IsProgressive)
		{
			float progress = saveData.TrophyData.TrophyGlidershackCount;
			float trophies = BalanceManager.Instance.GetTrophyByRealId("trophyRealGlider").TrophyForGold;
			// Example: 10 finishes with a TrophyForGold of 25 gives 40 percent.
			float percent = Mathf.Clamp(progress / trophies * 100f, 0, 100);
			socialManager.ReportAchievement("trophyRealGlider", percent);
		}

		switch(saveData.TrophyData.TrophyGlidershackCount)
		{
		case 1: saveData.UnlockTrophy("trophyRealGlider", 1); break;
		case 10: saveData.UnlockTrophy("trophyRealGlider", 2); break;
		case 25: saveData.UnlockTrophy("trophyRealGlider", 3); if(!SocialManager.Instance.IsProgressive){ socialManager.ReportAchievement("trophyRealGlider", 100); } break;
		}

		// Past 25, every later finish unlocks tier 3 again.
		if(saveData.TrophyData.TrophyGlidershackCount > 25)
		{
			saveData.UnlockTrophy("trophyRealGlider", 3);
		}

        m_Front.GetComponent<FrameAssist>().Frame = m_FrameAssist.Frame;

        m_Front.GetComponent<SpriteRenderer>().sortingLayerName = "Particle";
	}
}
