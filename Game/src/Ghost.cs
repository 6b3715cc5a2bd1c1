/*
 * A ghost creature that stays dormant until a spawner activates it, roams randomly in attack mode,
 * and dies after a fake action finishes at its location. SpawnCreature switches its fake obstacle
 * to the "Evil" subtype. ResetAttackGhost starts random movement, OnFakeActionStarted stops it so
 * that the next arrival idles, and OnFakeCreatureArrived runs the death coroutine. Death updates
 * trophy progress. A ghost with a home is then handed back to its GhostSpawner pool rather than
 * removed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Ghost : ObstacleCreature
{
    private Animator m_ParticleAnimator;
    private bool m_IsAlive;

    public bool IsAlive { get { return this.m_IsAlive; } set { this.m_IsAlive = value; } }

    protected override void Awake()
    {
        base.Awake();

        // Starts dormant, with the fake obstacle marked dead, not alive and not in attack mode,
        // until a spawner resets it.
        this.m_FakeObstacle.FakeDead = true;
        this.m_IsAlive = false;
        this.IsAtHome = false;
        this.ChangeVisibility(true);
        this.m_AttackMode = false;
        this.m_ActingRandomly = false;

        this._sfx.SFX = "g_ghost";
        this._sfx.Interval = new Vector2(15, 30);

        // Searches only direct children for the particle object; without one, death falls back to
        // the creature's own Dead animation.
        for (int i = 0; i < transform.childCount; ++i)
        {
            Transform t = transform.GetChild(i);
            if (t.name == "GostParticles") {
                this.m_ParticleAnimator = t.GetComponent<Animator>();
                break;
            }
        }

        if(this.m_ParticleAnimator != null)
            this.m_ParticleAnimator.enabled = false;

        this.setAnimation("General", "Idle", 1.0f, Random.value, true);
    }
    
    public override string UniqueID
    {
        get
        {
            // Spawner-owned ghosts give no ID; only homeless ghosts get one built from their name
            // and position.
            if (this.m_Home != null)
                return null;

            return string.Format("{0}_{1}_{2}_creature", base.name, base.transform.position.x, base.transform.position.y);
        }
    }

    public override void StateContextNotFound()
    {
        // Only homeless ghosts remove themselves when no saved state exists; spawner-owned ones
        // stay in their pool.
        if(this.m_Home != null)
            return;

        this.killYourself();
    }
    protected override void UpdateSpeed()
    {
        this.m_Speed = this.m_CreatureData.Balance.Speed;
    }

    public void SwitchToAttackMode()
    {
        this.m_FakeObstacle.FakeDead = false;
        // Example: a BalanceID of "Ghost" becomes the subtype "GhostEvil".
        this.m_FakeObstacle.switchSubType(this.m_FakeObstacle.ObjectLevelObject.BalanceID + "Evil", false, false);
        this.m_FakeObstacle.clearFieldLock();
    }

    public void ResetAttackGhost()
    {
        if(this.m_FakeObstacle)
            this.m_FakeObstacle.FakeDead = true;

        this.m_FakeObstacle.resetCreatureCounters();
        this.m_AttackMode = true;
        this.m_ActingRandomly = true;
        this.m_IsAlive = true;
        this.RandomMove(true);
    }

    public override void OnArrival(Field target)
    {
        base.OnArrival(target);
        // While the ghost is roaming randomly, an arrival does not switch it to idle; once a fake
        // action has begun, it does.
        if (!this.m_ActingRandomly)
            this.SwitchToIdle();
    }

    public override void OnFakeActionStarted()
    {
        this.m_ActingRandomly = false;
    }

    public override void OnFakeCreatureArrived(float workTime = 0)
    {
        this.StartCoroutine(SwitchToDeath(workTime));
    }

    public override void OnFakeActionFinished()
    {
        Utils.SetVisible(gameObject, false);
        base.OnFakeActionFinished();
    }

    public void SwitchToIdle()
    {
        // Acts only in attack mode, so repeated calls go idle at most once per reset.
        if (this.m_AttackMode)
        {
            this.m_AttackMode = false;
            this.m_ActingRandomly = false;
            this.setIdle();
        }
    }

    public IEnumerator SwitchToDeath(float workTime)
    {
        if (this.m_ParticleAnimator != null)
        {
            this.m_ParticleAnimator.Play("Dead");
            this.m_ParticleAnimator.enabled = true;
        }
        else
        {
            this.setAnimation("General", "Dead", workTime, 0.0f, true);
        }

        AudioManager.Instance.PlayFX("g_ghost_disappear", this.transform, 1.0f);

        // Waits the full work time before hiding the particles, then a further 0.1 seconds before
        // killing the ghost.
        yield return new WaitForSeconds(workTime);
        if (m_ParticleAnimator != null)
            m_ParticleAnimator.enabled = false;
        yield return new WaitForSeconds(0.1f);

        this.killYourself();
    }

    protected override void killYourself()
    {
        this.m_IsAlive = false;

   		SaveData saveData = SaveManager.Instance.ProfileData;
   		saveData.TrophyData.TrophyCEMoleCount++;

		SocialManager socialManager = SocialManager.Instance;
		if (SocialManager.Instance.IsProgressive)
		{
			float progress = saveData.TrophyData.TrophyCEMoleCount;
			float trophies = BalanceManager.Instance.GetTrophyByRealId("trophyCEGhost").TrophyForGold;
			// Example: 5 kills with a TrophyForGold of 20 gives 25 percent; past 20 kills the
			// clamp holds it at 100.
			float percent = Mathf.Clamp(progress / trophies * 100f, 0, 100);
			socialManager.ReportAchievement("trophyCEGhost", percent);
		}

		socialManager.ReportAchievement("trophyCEGhost", 1.0f);

		// Tiers unlock only at exactly 1, 10 and 20 kills.
		switch(saveData.TrophyData.TrophyCEMoleCount)
		{
		case 1: saveData.UnlockTrophy("trophyCEGhost", 1); break;
		case 10: saveData.UnlockTrophy("trophyCEGhost", 2); break;
		case 20: if(!SocialManager.Instance.IsProgressive){ socialManager.ReportAchievement("trophyCEGhost", 100); }
			saveData.UnlockTrophy("trophyCEGhost", 3); break;
		}

        // Returns the ghost to its spawner, which hides it and appends it to the pool for reuse.
        if (this.m_Home != null)
        {
            GhostSpawner spawner = this.m_Home.GetComponent<GhostSpawner>();
            spawner.GhostKilled(this);
        }
    }
}
