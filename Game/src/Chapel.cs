/*
 * Runs a build site that, once its first action finishes, turns into a chapel that asks for a
 * random offering and then rests for a timeout. setChapelValues reads bounds from inspector
 * strings or dynamic fields. generatePrayValues rolls an offering inside those bounds and stores
 * it as negative costs, which the cost getters hand out while m_isChapel is set. Each prayer
 * counts toward an altar trophy, starts the timeout and rolls the next offering, and isDead stays
 * false while the timeout is pending.
 */
using UnityEngine;

public class Chapel : Obstacle {

    public GameObject m_BuildIcon;
    public GameObject m_FireObject;
    public string m_PrayCosts;
    public string m_PraySum;
    
    public float m_PrayTime = -1;
    /// <summary>
    /// Seconds between offerings, used by both Invoke and the progress bar; a value of zero or less
    /// shows no bar.
    /// </summary>
    public float m_PrayTimeout = 30;
    
    private bool m_isChapel;
    private string m_originalBalanceID;
    
    /// <summary>
    /// Index layout shared by the resource arrays here: 0 tool, 1 seed, 2 wood, 3 rock, 4 cash;
    /// special slot 1 holds the "time" entry.
    /// </summary>
    int[] m_PrayValues;
    int[] m_PraySpecialValues;
    int[] m_PrayValuesMin;
    int[] m_PrayValuesMax;
    int[] m_PraySpecialValuesMin;
    int[] m_PraySpecialValuesMax;

    int m_PraySumMin;
    int m_PraySumMax;

    Renderer m_FireRenderer;
	
	protected override void Start () {
		base.Start();

		// Read before any subtype switch, since switchToChapel builds the chapel subtype id by
		// appending "Chapel" to it.
		m_originalBalanceID = m_LevelObject.BalanceID;
		m_PrayValues = new int[5];
		m_PraySpecialValues = new int[6];

        // Inspector value is in seconds and scaled by 1000 here; a "praytime" dynamic field is
        // used as given, unscaled. A -1 default becomes -1000, which getWorkTime treats as unset
        // like any negative value.
        if (m_DynamicFields == null)
            m_PrayTime *= 1000;
        else
        {
            if (m_DynamicFields.HasField("praytime"))
                m_PrayTime = System.Convert.ToSingle(m_DynamicFields.GetValue("praytime"));
            else
                m_PrayTime *= 1000;
        }

		m_isChapel = false;
		
		m_FireRenderer = m_FireObject.GetComponent<Renderer>();
		m_FireRenderer.enabled = false;

		Utils.SetVisible(m_BuildIcon, true);

		// Prayer value des jeweiligen Levels aus DynamicFields auslesen
		setChapelValues();
		
		// Frame 1 marks an already built chapel, so it switches now and rolls an offering;
		// otherwise it stays a build site until OnActionFinish.
		if (m_FrameAssist.Frame == 1) {
			switchToChapel();
			generatePrayValues();
		}
	}

    public override void Save(StateContext ctx)
    {
        ctx["isChapel"] = m_isChapel;
        base.Save(ctx);
    }

    public override void Load(StateContext ctx)
    {
        // The flag check keeps a chapel that Start already switched from switching a second time;
        // a saved build site is left as it is.
        if (!m_isChapel && System.Convert.ToBoolean(ctx["isChapel"]))
            switchToChapel();
        base.Load(ctx);
    }

    /// <summary>
    /// Besides setting the flag and subtype, it hides the build icon and shows the fire sprite in
    /// place of the object's own renderer, the lit look that OnTimeoutEnd restores.
    /// </summary>
    void switchToChapel()
    {
        m_isChapel = true;
        switchSubType(m_originalBalanceID + "Chapel", false, false);
        Utils.SetVisible(m_BuildIcon, false);

        m_FireRenderer.enabled = true;
        this.Renderer.enabled = false;
    }

	/// <summary>
	/// Reads min/max bounds per resource and for the total offering. The dynamic fields "praycosts"
	/// and "praysum" each replace their inspector string; a value found in neither leaves the bounds
	/// unset.
	/// </summary>
	void setChapelValues(){
        // check if 'PrayCosts' and 'PraySum' OR DynamicFields exist
	    if (m_DynamicFields != null)
        {
            // Validation runs only when dynamic fields exist; a string missing from both sources
            // logs an error and leaves every bounds array null.
            if ((!m_DynamicFields.HasField("praycosts") && string.IsNullOrEmpty(m_PrayCosts)) || (!m_DynamicFields.HasField("praysum") && string.IsNullOrEmpty(m_PraySum)))
            {
                Debug.LogError("Chapel CRITICAL ERROR: No PrayCosts and/or PraySum values set!");
                return;
            }
        }

        // Both strings are space separated: praysum is "min max", and praycosts repeats "type min
        // max" triples, for example "wood 2 5 seed 1 3".
        string[] sPrayCosts = m_PrayCosts.Split(' ');
        string[] sPraySum = m_PraySum.Split(' ');

        if (m_DynamicFields != null)
        {
            if (m_DynamicFields.HasField("praycosts"))
                sPrayCosts = m_DynamicFields.GetValue("praycosts").Split(' ');
            if (m_DynamicFields.HasField("praysum"))
                sPraySum = m_DynamicFields.GetValue("praysum").Split(' ');
        }
		// setup values
		m_PrayValuesMin = new int[5];
		m_PrayValuesMax = new int[5];
		m_PraySpecialValuesMin = new int[5];
		m_PraySpecialValuesMax = new int[5];
		
		// init to 0
		for (int i = 0; i < 5; i++) {
			m_PrayValuesMin[i] = 0;
			m_PrayValuesMax[i] = 0;
			m_PraySpecialValuesMin[i] = 0;
			m_PraySpecialValuesMax[i] = 0;
		}
		
		// set default values
		m_PraySumMin = System.Convert.ToInt16(sPraySum[0]);
		m_PraySumMax = System.Convert.ToInt16(sPraySum[1]);

		// values
		string sType;
		int nMin;
		int nMax;
        int minimalSum = 0;
        int maximalSum = 0;
		// Steps three tokens at a time; an incomplete trailing triple makes sPrayCosts[i + 1] or
		// [i + 2] throw IndexOutOfRangeException.
		for (int i = 0; i < sPrayCosts.Length; i += 3) {
			
			sType = sPrayCosts[i];
			
			nMin = System.Convert.ToInt16(sPrayCosts[i + 1]);
			nMax = System.Convert.ToInt16(sPrayCosts[i + 2]);

		    // Every triple counts toward the sums, including types that match no branch below;
		    // with "wood 2 5 seed 1 3", minimalSum is 3 and maximalSum is 8.
		    minimalSum += nMin;
            maximalSum += nMax;

			if (sType == "wood") {
				m_PrayValuesMin[2] = nMin;
				m_PrayValuesMax[2] = nMax;
			} else if (sType == "seed") {
				m_PrayValuesMin[1] = nMin;
				m_PrayValuesMax[1] = nMax;
			} else if (sType == "tool") {
				m_PrayValuesMin[0] = nMin;
				m_PrayValuesMax[0] = nMax;
			} else if (sType == "rock") {
				m_PrayValuesMin[3] = nMin;
				m_PrayValuesMax[3] = nMax;
			} else if (sType == "cash") {
				m_PrayValuesMin[4] = nMin;
				m_PrayValuesMax[4] = nMax;
			}
			// TIME & LAMP
			else if (sType == "time") {
				m_PraySpecialValuesMin[1] = nMin;
				m_PraySpecialValuesMax[1] = nMax;
			}
		}

        // These checks only log; a praysum of "4 7" passes with the sums above, since 3 <= 4 and 8
        // >= 7.
        if (minimalSum > m_PraySumMin)
            Debug.LogError("Chapel error: VERY BAD prayer values! Sum of resource minimums HIGHER than allowed minimal SUM!");
        if (minimalSum > m_PraySumMax)
            Debug.LogError("Chapel CRITICAL error: EXTREMELY BAD prayer values! Sum of resource minimums HIGHER than allowed maximal SUM!");

        if (maximalSum < m_PraySumMax)
            Debug.LogError("Chapel error: VERY BAD prayer values! Sum of resource maximums LOWER than allowed maximal SUM!");
        if (maximalSum < m_PraySumMin)
            Debug.LogError("Chapel CRITICAL error: EXTREMELY BAD prayer values! Sum of resource maximums LOWER than allowed minimal SUM!");
	}

	void generatePrayValues() {
		// total sum of kicked rewards
		int nPraySum = Random.Range(m_PraySumMin, m_PraySumMax);
		
		// reset special rewards
		for (int i = 0; i < 5; i++)
			m_PraySpecialValues[i] = 0;
		
		// set minimal values
		m_PrayValues[2] = m_PrayValuesMin[2];
		m_PrayValues[1] = m_PrayValuesMin[1];
		m_PrayValues[0] = m_PrayValuesMin[0];
		m_PrayValues[3] = m_PrayValuesMin[3];
		m_PrayValues[4] = m_PrayValuesMin[4];
		m_PraySpecialValues[1] = m_PraySpecialValuesMin[1];
		
		// calculate rest of promised belonging
		int nPraySumTemp = 0;
		for (int i = 0; i < 5; i++) {
			nPraySumTemp += m_PrayValues[i];
			nPraySumTemp += m_PraySpecialValues[i];
		}
		
		int nTemp;
        int nSafetyIndex = 0;
		// Each pass picks one of six slots and adds a unit only if that slot is below its max.
		// Failed picks still count toward the 30 pass limit, so the offering can end below the
		// target. With minimums of 3 and a target of 5, two successful picks are needed.
		while (nPraySumTemp < nPraySum) {
            nSafetyIndex += 1;
            if (nSafetyIndex > 30)
                break;

			nTemp = Random.Range(1,7);
			// to understand:
			// nTemp 1: Wood nTemp 2: Seed nTemp 3: Tool nTemp 4: Rock nTemp 5: Cash nTemp 6: LAMP
			
			switch(nTemp) {
				case 1: 
				{ 	// Wood
					if (m_PrayValues[2] < m_PrayValuesMax[2]) {
						m_PrayValues[2]++;
						nPraySumTemp++;
					}
				} break;
				case 2: 
				{ 	// Seed
					if (m_PrayValues[1] < m_PrayValuesMax[1]) {
						m_PrayValues[1]++;
						nPraySumTemp++;
					}
				} break;
				case 3: 
				{ 	// Tool
					if (m_PrayValues[0] < m_PrayValuesMax[0]) {
						m_PrayValues[0]++;
						nPraySumTemp++;
					}
				} break;
				case 4: 
				{ 	// Rock
					if (m_PrayValues[3] < m_PrayValuesMax[3]) {
						m_PrayValues[3]++;
						nPraySumTemp++;
					}
				} break;
				case 5: 
				{ 	// Cash
					if (m_PrayValues[4] < m_PrayValuesMax[4]) {
						m_PrayValues[4]++;
						nPraySumTemp++;
					}
				} break;
				case 6: 
				{ 	// LAMP
					if (m_PraySpecialValues[1] < m_PraySpecialValuesMax[1]) {
						m_PraySpecialValues[1]++;
						nPraySumTemp++;
					}
				} break;
			}
		}
		
		// invert for cost issues
		for (int i = 0; i < 5; i++) {
			m_PrayValues[i] = -m_PrayValues[i];
			m_PraySpecialValues[i] = -m_PraySpecialValues[i];
		}
	}

    /// <summary>
    /// With BonusMenu.HalfPrice set, it returns a halved copy; FloorToInt on a negative half rounds
    /// away from zero, so -5 becomes -3. Otherwise the field itself is returned and callers share
    /// it.
    /// </summary>
    public int[] getPrayValues()
    {
        if (BonusMenu.HalfPrice)
        {
            int[] temp = (int[])m_PrayValues.Clone();

            for (int i = 0; i < temp.Length; i++)
                temp[i] = temp[i] < 0 ? Mathf.FloorToInt(temp[i] / 2f) : temp[i];

            return temp;
        }

        return m_PrayValues;
    }

	public override int[] getObjectCosts() {
		if (m_isChapel)
			return getPrayValues();
		else
			return base.getObjectCosts();
	}
	
	/// <summary>
	/// Special costs are never halved, even with HalfPrice set.
	/// </summary>
	public override int[] getObjectSpecialCosts() {
		if (m_isChapel)
			return m_PraySpecialValues;
		else
			return base.getObjectSpecialCosts();
	}
	
	/// <summary>
	/// A negative m_PrayTime falls back to the base work time.
	/// </summary>
	protected override float getWorkTime() {
		if (m_isChapel && m_PrayTime >= 0)
			return m_PrayTime;
		else
			return base.getWorkTime();
	}

    /// <summary>
    /// A pending OnTimeoutEnd keeps it alive; otherwise a chapel reports dead, and a build site
    /// does so only at frame 0 while not attacked.
    /// </summary>
    public override bool isDead()
    {
        if (IsInvoking("OnTimeoutEnd"))
            return false;

        if (m_isChapel)
            return true;

        return m_FrameAssist.Frame == 0 && !IsAttacked;
    }

    protected override void OnActionFinish()
    {
		base.OnActionFinish();
		
		// The first finished action completes the build; later ones are prayers.
		if (!m_isChapel) {
			switchToChapel();
		}
		else {
            
			resetCreatureCounters();
			enterTimeout();
            BonusMenu.Instance.RespawnBonuses();

		    var save = Singleton<SaveManager>.Instance.ProfileData;
		    save.TrophyData.TrophyAltarCount++;
            
		    var socialManager = Singleton<SocialManager>.Instance;
		    if (Singleton<SocialManager>.Instance.IsProgressive)
		    {
		        // Progressive platforms get a percentage on every prayer: 10 altars with
		        // TrophyForGold 50 report 20, clamped to 0..100.
		        float altarCount = save.TrophyData.TrophyAltarCount;
                float trophyForGold = Singleton<BalanceManager>.Instance.GetTrophyByRealId("trophyRealAltar").TrophyForGold;
		        float percent = Mathf.Clamp(((altarCount / trophyForGold) * 100f), 0f, 100f);

		        socialManager.ReportAchievement("trophyRealAltar", percent, true);
		    }

		    // Stages unlock only when the count lands exactly on 1, 20 or 50; at 50,
		    // non-progressive platforms also report the achievement as complete.
		    switch (save.TrophyData.TrophyAltarCount)
		    {
                case 1:
                    save.UnlockTrophy("trophyRealAltar", 1);
		            break;

			    case 20:
			        save.UnlockTrophy("trophyRealAltar", 2);
                    break;

                case 50:
                    if (!Singleton<SocialManager>.Instance.IsProgressive)
                        socialManager.ReportAchievement("trophyRealAltar", 100, true);
                    save.UnlockTrophy("trophyRealAltar", 3);
                    break;
			}
        }

		// Runs after both branches, so a freshly built chapel also gets its first offering.
		generatePrayValues();
	}
	
	/// <summary>
	/// Swaps back to the unlit look until OnTimeoutEnd; the progress bar is kept in m_ProgressBar
	/// so mouse enter and exit can show and hide it.
	/// </summary>
	void enterTimeout() {
		m_FireRenderer.enabled = false;
		this.Renderer.enabled = true;
		
		if (m_PrayTimeout > 0) {
			m_ProgressBar = ((GameObject)GameObject.Instantiate(IngameMenu.Instance.m_ProgressBarPrefab)).GetComponent<ProgressBar>();
			m_ProgressBar.ActivateProgressBar(transform.position, m_PrayTimeout, true, Singleton<SortedRaycastManager>.Instance.InteractWith(gameObject));
		}
		
		// isDead checks IsInvoking on this name, so the string must match OnTimeoutEnd.
		Invoke ("OnTimeoutEnd", m_PrayTimeout);
	}
	
	void OnTimeoutEnd() {
		m_FireRenderer.enabled = true;
		this.Renderer.enabled = false;
	}

    public override void OnSortedMouseEnter()
    {
        if (m_ProgressBar != null)
            m_ProgressBar.Show();

        base.OnSortedMouseEnter();
    }

    public override void OnSortedMouseExit()
    {
        if (m_ProgressBar != null)
            m_ProgressBar.Hide();

        base.OnSortedMouseExit();
    }
}
