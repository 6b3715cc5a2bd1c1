/*
 * Turns a leveling obstacle into a trader once it is built. Being built means frame 1 at start, a
 * finished action, or a saved flag, and each of these calls switchToTrader. switchToTrader swaps
 * to the balance entry named after the original ID plus "Trader" and lays the icons out in their
 * live positions. setTradeValues parses the tradeio text, made of pairs of a resource word and a
 * number, into cost arrays and one icon per pair. While trading, costs, work time and the dead
 * test come from those values, finished trades feed a trophy, and damage reverts to the original
 * entry.
 */
using UnityEngine;
using System;

public class Trader : LevelingObstacle
{
	/// <summary>
	/// One icon per tradeio pair, filled in setTradeValues: the first entry is m_SwitchIcon itself
	/// and the rest are clones of it.
	/// </summary>
	GameObject[] 										m_Icons;

	public GameObject									m_SwitchIcon;
	public GameObject									m_PlusIcon;
	public GameObject									m_ArrowIcon;

	public Sprite										m_TimeSprite;
	public Sprite										m_ScoreSprite;

	public Sprite[]										m_DeadIcons;
	public Sprite[]										m_LiveIcons;

	public GameObject									m_BuildIcon;

	public string										m_TradeIO;
	public float										m_TradeTime;

	bool												m_isTrader;

	int[]												m_TradeValues;
	int[]												m_TradeSpecialValues;

	/// <summary>
	/// Five icon slots per state. Two-pair trades use slots 0 and 1, while three-pair trades start
	/// at slot 2, leaving room for the plus icon. Dead positions are used while the frame is 0 and
	/// live ones otherwise.
	/// </summary>
	Vector2[]											m_IconsDeadPositoin = new Vector2[5] 
	{new Vector2(-4.5f,-40.5f), new Vector2(23.5f, -22.6f), new Vector2(-13.7f,-43.5f), new Vector2(8.2f,-32f), new Vector2(30f,-20.5f)} ;
	Vector2[] 											m_IconsLivePosition = new Vector2[5] 
	{new Vector2(-7f,6.5f), new Vector2(23.5f, 11.5f), new Vector2(-16.3f,3.6f), new Vector2(7f,8.5f), new Vector2(31f,13f)} ;
	
	/// <summary>
	/// Arrow slot 0 goes with two-pair trades and slot 1 with three-pair trades.
	/// </summary>
	Vector2[]											m_ArrowDeadPosition = new Vector2[2] 
	{new Vector2(9f,-33f), new Vector2(20.5f, -26f)} ;
	Vector2[] 											m_ArrowLivePosition = new Vector2[2] 
	{new Vector2(8f,8f), new Vector2(20f, 11.5f)} ;

	Vector2 											m_PlusDeadPosition = new Vector2(-2.3f,-38.5f);
	Vector2 											m_PlusLivePosition = new Vector2(-4.6f,6.3f);

	public bool IsScoreTrader { get; set; }
	
	/// <summary>
	/// Only positive entries are shifted, so negative costs and zeros stay as parsed. Example with
	/// m_BoostValue 2: an entry of 5 becomes 7 when set to true and returns to 5 when set to false.
	/// </summary>
	public override bool Boosted
	{
		set 
		{ 
			m_Boosted = value; 
			if( m_Boosted )
			{
				for( int i = 0; i < m_TradeValues.Length; i++ )
				{
					if( m_TradeValues[i] > 0 )
					{
						m_TradeValues[i] += m_BoostValue;
					}
				}
			}
			else
			{
				for( int i = 0; i < m_TradeValues.Length; i++ )
				{
					if( m_TradeValues[i] > 0 )
					{
						m_TradeValues[i] -= m_BoostValue;
					}
				}
			}
		}
	}

	protected override void Start()
	{
		base.Start();
		
		// Kept before any subtype switch, because switchToTrader and DamageMe both build their
		// balance ID from it.
		m_originalBalanceID = m_LevelObject.BalanceID;
		m_isTrader = false;
		
		Utils.SetVisible(m_BuildIcon, true);
		
		// m_Icons is still null at this point, so switchToTrader only sets the flag and subtype.
		// setTradeValues below then lays the icons out in live positions, because the frame is not
		// 0.
		if( m_FrameAssist.Frame == 1 )
		{
			switchToTrader();
		}
		
		setTradeValues();	
	}
	
	public override void Save (StateContext ctx)
	{
		ctx["isTrader"] = m_isTrader;

		base.Save (ctx);
	}
	
	public override void Load (StateContext ctx)
	{
		base.Load (ctx);
		
		// base.Load runs first, and the trader subtype is reapplied only when the saved flag is
		// true.
		if( Convert.ToBoolean( ctx["isTrader"] ) )
		{
			switchToTrader();
		}
	}

	void switchToTrader()
	{
		m_isTrader = true;

		switchSubType( m_originalBalanceID + "Trader", false, false );
		
		// A tradeio dynamic field overrides the inspector string, the same way as in
		// setTradeValues.
		string tradeIO = ( m_DynamicFields != null && m_DynamicFields.HasField("tradeio") ) ? m_DynamicFields.GetValue( "tradeio" ) : m_TradeIO;
		if( m_Icons != null )
		{
			int liveIndex = 0;
			// Three icons mean two inputs joined by a plus sign, so the icons take live slots 2 to
			// 4.
			if( m_Icons.Length == 3 )
			{
				liveIndex = 2;
				m_PlusIcon.transform.localPosition = m_PlusLivePosition;
				m_PlusIcon.SetActive(true);
				m_ArrowIcon.transform.localPosition = m_ArrowLivePosition[1];
				m_PlusIcon.GetComponent<FrameAssist>().Frame = 3;
			}
			else
			{
				m_ArrowIcon.transform.localPosition = m_ArrowLivePosition[0];
			}
				
			m_ArrowIcon.GetComponent<FrameAssist>().Frame = 2;
			string resourceType = string.Empty;
			for( int i = 0; i < m_Icons.Length; ++i )
			{
				if( tradeIO != string.Empty )
				{
					// Entry i*2 is the resource word of pair i. Only that word is needed to pick
					// the sprite.
					string[] splitIOStr = tradeIO.Split(' ');
					resourceType = splitIOStr[i*2];
					m_Icons[i].transform.localPosition = new Vector3( m_IconsLivePosition[liveIndex].x, m_IconsLivePosition[liveIndex].y, transform.position.z);
					int index = 0;
					// cash and time keep sprite index 0. The time icon is skipped below because it
					// already shows m_TimeSprite.
					switch(resourceType)
					{
					case "tool":
						index = 0; break;
					case "seed":
						index = 1; break;
					case "wood":
						index = 3; break;
					case "rock":
						index = 2; break;
					case "cash":
						break;
					case "time":
						break;
					case "score":
						index = 4; break;
					}
					
					if( m_Icons[i].GetComponent<SpriteRenderer>().sprite != m_TimeSprite )
					{
						m_Icons[i].GetComponent<SpriteRenderer>().sprite = m_LiveIcons[index];
					}
				}
				
				liveIndex = liveIndex + 1;
			}
		}
		
		Utils.SetVisible(m_BuildIcon, false);
	}

	void setTradeValues()
	{
		String tradeIO;
		if( m_DynamicFields != null && m_DynamicFields.HasField("tradeio") )
		{
			tradeIO = m_DynamicFields.GetValue( "tradeio" );
		}
		else
		{
			tradeIO = m_TradeIO;
		}

		if( m_DynamicFields != null && m_DynamicFields.HasField("tradetime") )
		{
			// Without this field m_TradeTime keeps its inspector value, and a value of -1 makes
			// getWorkTime fall back to the base time.
			m_TradeTime = Convert.ToSingle( m_DynamicFields.GetValue( "tradetime" ));
		}

		m_TradeValues = new int[5];
		m_TradeSpecialValues = new int[6];

		m_TradeValues[0] = 0;
		m_TradeValues[1] = 0;
		m_TradeValues[2] = 0;
		m_TradeValues[3] = 0;
		m_TradeValues[4] = 0;
		
		m_TradeSpecialValues[0] = 0;
		m_TradeSpecialValues[1] = 0;
		m_TradeSpecialValues[2] = 0;
		m_TradeSpecialValues[3] = 0;
		m_TradeSpecialValues[4] = 0;
		
		if( tradeIO != string.Empty )
		{
			string[] splitIOStr = tradeIO.Split(' ');
			// Example: "wood -3 score 5" splits into four words, giving two icons,
			// m_TradeValues[Wood] = -3 and a Score special value of 5. Convert.ToInt16 throws on a
			// word that is not a number, and an odd word count makes splitIOStr[i+1] run past the
			// array.
			m_Icons = new GameObject[splitIOStr.Length/2];
			string resourceType = string.Empty;
			int value = 0;
			int deadIndex = 0;
			// Three pairs shift the icon slots to start at 2, matching liveIndex in
			// switchToTrader.
			if( splitIOStr.Length/2 == 3 )
			{
				deadIndex = 2; 
			}
			for(int i = 0, j = 0; i < splitIOStr.Length; i = i + 2, ++j )
			{
				resourceType = splitIOStr[i];
				value = Convert.ToInt16( splitIOStr[i+1] );
				// The first pair reuses m_SwitchIcon, and each later pair clones it under this
				// object at unit scale.
				if( i == 0 )
				{
					m_Icons[j] = m_SwitchIcon;
				}
				else
				{
					m_Icons[j] = Instantiate( m_SwitchIcon, gameObject.transform.position, Quaternion.identity) as GameObject;
					m_Icons[j].transform.parent = gameObject.transform;
					m_Icons[j].transform.localScale = new Vector3(1f, 1f, 1f);
				}

				int index = 0;
				switch(resourceType)
				{
				case "tool":
					m_TradeValues[(int)ResourceType.Tool] = value;
					m_Icons[j].GetComponent<FrameAssist>().Frame = 0;
					index = 0; break;
				case "seed":
					m_TradeValues[(int)ResourceType.Seed] = value;
					m_Icons[j].GetComponent<FrameAssist>().Frame = 1;
					index = 1; break;
				case "wood":
					m_TradeValues[(int)ResourceType.Wood] = value;
					m_Icons[j].GetComponent<FrameAssist>().Frame = 3;
					index = 3; break;
				case "rock":
					m_TradeValues[(int)ResourceType.Rock] = value;
					m_Icons[j].GetComponent<FrameAssist>().Frame = 2;
					index = 2; break;
				case "cash":
					m_TradeValues[(int)ResourceType.Cash] = value;
					m_Icons[j].GetComponent<FrameAssist>().Frame = 0;
					break;
				case "time":
					m_TradeSpecialValues[(int)SpecialResourceType.Time] = value;	// punctual
					m_Icons[j].GetComponent<SpriteRenderer>().sprite = m_TimeSprite;
					m_Icons[j].transform.localScale = new Vector3(0.48f, 0.48f, 1f);
					break;
				case "score":
					m_TradeSpecialValues[(int)SpecialResourceType.Score] = value;		// ingame
					m_Icons[j].GetComponent<FrameAssist>().Frame = 4;
					index = 4;
					break;
				}
				
				// set frame
				if( m_FrameAssist.Frame == 0 )
				{
					if( splitIOStr.Length/2 == 3 )
					{
						m_PlusIcon.transform.localPosition = m_PlusDeadPosition;
						m_ArrowIcon.transform.localPosition = m_ArrowDeadPosition[1];
						m_PlusIcon.SetActive(true);
						m_PlusIcon.GetComponent<FrameAssist>().Frame = 0;
					}
					else
					{
						m_ArrowIcon.transform.localPosition = m_ArrowDeadPosition[0];
					}
					
					// Frame 0 is the unbuilt state, using dead slots, dead sprites and arrow frame
					// 1. Any other frame uses the live layout and arrow frame 2.
					m_Icons[j].transform.localPosition = new Vector3( m_IconsDeadPositoin[deadIndex].x, m_IconsDeadPositoin[deadIndex].y, transform.position.z);
					if( m_Icons[j].GetComponent<SpriteRenderer>().sprite != m_TimeSprite )
					{
						m_Icons[j].GetComponent<SpriteRenderer>().sprite = m_DeadIcons[index];
					}

					m_ArrowIcon.GetComponent<FrameAssist>().Frame = 1;
				}
				else
				{
					if( splitIOStr.Length/2 == 3 )
					{
						m_PlusIcon.transform.localPosition = m_PlusLivePosition;
						m_PlusIcon.SetActive(true);
						m_ArrowIcon.transform.localPosition = m_ArrowLivePosition[1];
						m_PlusIcon.GetComponent<FrameAssist>().Frame = 3;
					}
					else
					{
						m_ArrowIcon.transform.localPosition = m_ArrowLivePosition[0];
					}

					if( m_Icons[j].GetComponent<SpriteRenderer>().sprite != m_TimeSprite )
					{
						m_Icons[j].GetComponent<SpriteRenderer>().sprite = m_LiveIcons[index];
					}

					m_ArrowIcon.GetComponent<FrameAssist>().Frame = 2;
					m_Icons[j].transform.localPosition = new Vector3( m_IconsLivePosition[deadIndex].x, m_IconsLivePosition[deadIndex].y, transform.position.z);
				}

				m_ArrowIcon.SetActive(true);
				m_Icons[j].SetActive(true);
				// The arrow, the plus sign and the icons draw two sorting orders above the
				// obstacle's own renderer.
				m_ArrowIcon.GetComponent<Renderer>().sortingOrder = GetComponent<Renderer>().sortingOrder + 2;
				m_PlusIcon.GetComponent<Renderer>().sortingOrder = GetComponent<Renderer>().sortingOrder + 2;
				m_Icons[j].GetComponent<Renderer>().sortingOrder = GetComponent<Renderer>().sortingOrder + 2;
				
				deadIndex = deadIndex + 1;
			}
		}
		else
		{
			Debug.LogError("Trader error: No TradeIO values set!");
		}
	}

	int[] getTradeValues()
	{
		if( BonusMenu.HalfPrice )
		{
			// Half price works on a clone, so the stored values are left untouched. Only negative
			// entries are halved, rounding down. Example: -3 becomes FloorToInt(-1.5) = -2, while
			// 4 stays 4.
			int[] tradeValues = (int[])m_TradeValues.Clone ();
			for(int i=0; i<tradeValues.Length; i++)
			{
				tradeValues[i] = (tradeValues[i]<0) ? Mathf.FloorToInt(tradeValues[i]/2f) : tradeValues[i];
			}
			
			return tradeValues;
		}
		else
		{
			return m_TradeValues;
		}		
	}

	public override int[] getObjectCosts ()
	{
		if( m_isTrader )
		{
			return getTradeValues();
		}
		
		return base.getObjectCosts ();
	}

	public override int[] getObjectSpecialCosts ()
	{
		if( m_isTrader )
		{
			return m_TradeSpecialValues;
		}
		
		return base.getObjectSpecialCosts ();
	}

	protected override float getWorkTime()
	{
		// A value of -1 marks an unset trade time, which defers to the base work time.
		if( m_isTrader && m_TradeTime != -1 )
		{
			return m_TradeTime;
		}
		else
		{
			return base.getWorkTime ();
		}
	}

	public override bool isDead()
	{
		// As a trader the obstacle counts as dead whenever it is not attacked; otherwise it must
		// also be on frame 0.
		if( m_isTrader )
		{
			return !IsAttacked;
		}
		else
		{
			return m_FrameAssist.Frame == 0 && !IsAttacked;
		}
	}

	protected override void OnActionFinish()
	{
		base.OnActionFinish();
		
		// The first completed action builds the trader, and each later one counts as a finished
		// trade.
		if( !m_isTrader )
		{
			switchToTrader();
		}
		else
		{
			SaveData SD = SaveManager.Instance.ProfileData;
			SD.TrophyData.TrophyTrader ++;

			// Social connection
			SocialManager social = SocialManager.Instance;
			if( SocialManager.Instance.IsProgressive)
			{
				var amount = SD.TrophyData.TrophyTrader;
				var goal = BalanceManager.Instance.GetTrophyByRealId("trophyRealTrader").TrophyForGold;
				// Progress is a percentage of the gold goal, capped at 100. For example, 50 trades
				// against a goal of 250 report 20.
				float value = Mathf.Clamp(amount / (float)goal * 100f, 0, 100);
				
				social.ReportAchievement("trophyRealTrader", value, true);
			}

			// Tiers unlock only at the exact counts 10, 100 and 250, since the counter rises by
			// one per trade.
			switch (SD.TrophyData.TrophyTrader ) 
			{
			case 10:
				SD.UnlockTrophy("trophyRealTrader", 1);
				break;
			case 100:
				SD.UnlockTrophy("trophyRealTrader", 2);
				break;
			case 250:
				if (SocialManager.Instance.IsProgressive == false)
				{
					// Without progressive reporting, the achievement is sent once, at full
					// completion.
					social.ReportAchievement("trophyRealTrader", 100d, true);
				}
				
				SD.UnlockTrophy("trophyRealTrader", 3);
				break;
			}

			if( IsScoreTrader )
			{
				ResourceManager.Instance.AddSpecialResources( m_TradeSpecialValues, gameObject );
			}
			// Clears the creature counts and the given-resource flag so the next trade can start.
			resetCreatureCounters();
			GaveResource = false;
		}
	}
	
	public override bool IsDamageable()
	{
		// The flag counts as 0 or 1. For example, with m_DegradeLimit 0 only a trader can be
		// damaged.
		return Convert.ToInt32(m_isTrader) > m_DegradeLimit;
	}
	
	public override void DamageMe()
	{
		m_isTrader = false;
		// Returns to the original balance entry and shows the build icon again before the base
		// damage handling runs.
		switchSubType(m_originalBalanceID, true, false);
		
		Utils.SetVisible(m_BuildIcon, true);
		
		base.DamageMe();
	}
}
