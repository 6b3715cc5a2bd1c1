/*
 * Lets the working bench yield a resource picked per instance. Start splits the space-separated
 * m_SwitchTypes into one icon and one resource id per word, and lays the icons out from fixed
 * position tables. Clicks reach ShowChoice, which opens the in-game choice menu, and
 * OnChoiceSelected stores a level in ResourceLevel. canGiveResources and GetCarriedCost read
 * AvailableResources at ResourceLevel-1 and exchange the Wood and Rock ids. OnActionFinish moves
 * the icons back and sets ResourceLevel to -1.
 */
using UnityEngine;

public class WorkBenchUniversal : WorkBench
{
    /// <summary>
    /// One icon per switch type: entry 0 is m_SwitchIcon itself, and the others are clones parented
    /// to this bench.
    /// </summary>
    GameObject[] m_Icons;
    public GameObject m_SwitchIcon;
    public string m_SwitchTypes;

    int m_ResourceLevel;
    int[] m_AvailableResources;
    int m_AvailableLevels;

    /// <summary>
    /// Start offsets into the position tables, chosen by type count: 2 types use entries 0-1, 3 use
    /// 2-4 and 4 use 5-8, which fills the nine entries of each table.
    /// </summary>
    protected int[] m_IconIdx = new int[] { 0,2,5 };
    /// <summary>
    /// Read in step with m_IconDeadPosition. Start uses it when the bench frame is nonzero, and
    /// OnActionFinish always uses it.
    /// </summary>
    private Vector2[] m_IconLivingPosition = {new Vector2(-27.3f, 22.0f),     new Vector2(-5.0f, 10.5f),  new Vector2(-33.0f, 24.5f), new Vector2(-15.7f, 15.5f),
                                            new Vector2(2.0f, 7.2f),         new Vector2(-35.0f, 25.0f), new Vector2(-22.5f, 18.6f), new Vector2(-9.3f, 12.6f),
                                            new Vector2(3.7f, 6.4f)};

    private Vector2[] m_IconDeadPosition = {new Vector2(-7.0f, 5.0f),         new Vector2(14.5f, -5.0f),  new Vector2(-15.5f, 8.0f),  new Vector2(3.7f, 0.0f),
                                            new Vector2(21.8f, -8.3f),        new Vector2(-17.0f, 9.5f),  new Vector2(-3.6f, 3.6f),   new Vector2(9.2f, 2.0f),
                                            new Vector2(23.25f, -8.0f)};

    public int ResourceLevel {
        get { return m_ResourceLevel; }
        set { m_ResourceLevel = value; }
    }
    public int[] AvailableResources {
        get { return m_AvailableResources;}
    }
    public int AvailableLevels {
        get { return m_AvailableLevels; }
    }

    protected override void Start() {
        base.Start();

        // Each space-separated word becomes one selectable level, so "Wood rock" gives two levels
        // with icons for wood and rock.
        var SwitchType = m_SwitchTypes.ToLower().Split(' ');
        
        if(SwitchType != null)
        {
            m_AvailableLevels = SwitchType.Length;
            m_Icons = new GameObject[m_AvailableLevels];
            m_AvailableResources = new int[m_AvailableLevels];
            
            // For 3 levels this is m_IconIdx[1] = 2, so the icons take entries 2, 3 and 4.
            int currIconIndex = (m_AvailableLevels > 1) ? m_IconIdx[(m_AvailableLevels - 2)] : 0;
            
            for (int i = 0; i < m_AvailableLevels; i++)
            {
                if (i == 0)
                {
                    m_Icons[0] = m_SwitchIcon;
                }
                else 
                {
                    m_Icons[i] = Instantiate(m_SwitchIcon, gameObject.transform.position, Quaternion.identity) as GameObject;
                    m_Icons[i].transform.parent = gameObject.transform;
                    m_Icons[i].transform.localScale = new Vector3(0.95f, 0.95f, 1);

                }

                // A word outside the four known names keeps the icon's current frame and leaves
                // resource id 0, the array default.
                var tmpString = SwitchType[i].ToLower();
                if (tmpString == "tool")
                {
                    m_Icons[i].GetComponent<FrameAssist>().Frame = 0;
                    m_AvailableResources[i] = 0;
                }
                else if (tmpString == "seed")
                {
                    m_Icons[i].GetComponent<FrameAssist>().Frame = 1;
                    m_AvailableResources[i] = 1;
                }       
                else if(tmpString == "wood")
                {
                    m_Icons[i].GetComponent<FrameAssist>().Frame = 3;
                    m_AvailableResources[i] = 3;
                }
                else if (tmpString == "rock")
                {
                    m_Icons[i].GetComponent<FrameAssist>().Frame = 2;
                    m_AvailableResources[i] = 2;
                }

                // A single-type bench leaves its icon at the bench position, because no table
                // entry is reserved for one icon.
                if (AvailableLevels > 1)
                {
                    if (m_FrameAssist.Frame == 0)
                    {
                        m_Icons[i].transform.localPosition = new Vector3(m_IconDeadPosition[currIconIndex].x, m_IconDeadPosition[currIconIndex].y, transform.position.z);
                    }
                    else
                    {
                        m_level = 1;
                        m_Icons[i].transform.localPosition = new Vector3(m_IconLivingPosition[currIconIndex].x, m_IconLivingPosition[currIconIndex].y, transform.position.z);
                    }
                }

                m_Icons[i].SetActive(true);

                // Drawing two orders above the bench keeps the icons in front of it.
                m_Icons[i].GetComponent<Renderer>().sortingOrder = GetComponent<Renderer>().sortingOrder + 2;
                currIconIndex++;
            }
        }
    }

    
    /// <summary>
    /// clean work bench up - move icons to start position
    /// </summary>
    protected override void OnActionFinish()
    {
        base.OnActionFinish();

        int currIconIndex = (AvailableLevels > 1) ? m_IconIdx[(AvailableLevels - 2)] : 0;            
        for (int i = 0; i < m_Icons.Length; i++)
        {
            m_Icons[i].transform.localPosition = new Vector3(m_IconLivingPosition[currIconIndex].x, m_IconLivingPosition[currIconIndex].y, transform.position.z);
            currIconIndex++;
        }
        // -1 marks that no resource is chosen until the next OnChoiceSelected.
        ResourceLevel = -1;
    }

	
	public override void OnSortedMouseUp ()
	{
		// A frame 0 bench skips the choice menu and takes the base click path.
		if(FrameAssist.Frame == 0)
        {
            base.OnSortedMouseUp();
        }
		// if the bench is chained, we allow it to be built only if there are NO wolves on it(on Click)
		else if(Chained)
		{
			if(areAnyCreaturesSent ())
			{
				ShowChoice();
        	}
			else
			{
				base.OnSortedMouseUp ();
			}
		}
		else
        {
        	ShowChoice();
        }
	}
	
	public void ShowChoice()
    {
        // The stored choice is kept while the bench is chained or an OnActionFinish is pending, so
        // reopening the menu does not drop a running selection.
        if (ResourceLevel != -1 && !Chained && !IsInvoking("OnActionFinish"))
        {
            ResourceLevel = -1;
        }
        IngameMenu.Instance.ChoiceMenu.Show(this, true);
    }

    public void OnChoiceSelected(int level)
    {
        // The level is one-based, because readers index AvailableResources with ResourceLevel-1.
        m_ResourceLevel = level;
        base.OnSortedMouseUp();

        // When a paid action is already timed, picking again cancels it. The timer restarts from
        // the full m_CurrentActionTime with a new progress bar at the first arrived creature.
        if (m_InPaidAction && IsInvoking("OnActionFinish"))
        {
            CancelInvoke("OnActionFinish");
            if (m_CreaturesArrivedTable != null && m_CreaturesArrivedTable.Count > 0 && m_CreaturesArrivedTable[0] != null)
            {
                CreatureBase currCreature = m_CreaturesArrivedTable[0];

				// cancel whatever we are doing, and destroy progress bar
				GameObject.DestroyImmediate(m_ProgressBar.gameObject);
				
				// create a new progress bar
 				m_ProgressBar =  (Instantiate(IngameMenu.Instance.m_ProgressBarPrefab) as GameObject).GetComponent<ProgressBar>();
				m_ProgressBar.ActivateProgressBar(currCreature.transform.position, m_CurrentActionTime, false, true);
                Invoke("OnActionFinish", m_CurrentActionTime);

            }
        }
    }

    public override int canGiveResources()
    {
        if (Level == 0)
        {
            return base.canGiveResources();
        }
        
        // Needs ResourceLevel from 1 to AvailableLevels. The Wood and Rock ids are exchanged, and
        // other ids pass through unchanged.
        int tmp = AvailableResources[(ResourceLevel-1)];
        if (tmp == (int)ResourceType.Wood)
        {
            return (int)ResourceType.Rock;
        }
        else if(tmp == (int)ResourceType.Rock)
        {
            return (int)ResourceType.Wood;
        }
        else 
        {
            return tmp;
        }
    }

    public int[] GetCarriedCost()
    {
        // Five slots, so resource ids must be below 5. For example, with m_GainValue 5 and the
        // chosen id equal to Wood, the swap leaves 5 in the Rock slot and 0 in the Wood slot.
        int[] ret = new int[5];

        int gainedResource = m_AvailableResources[(ResourceLevel - 1)];
        ret[gainedResource] = m_GainValue;

        int rockAmount = ret[(int)ResourceType.Rock];
        int woodAmount = ret[(int)ResourceType.Wood];
        ret[(int)ResourceType.Rock] = woodAmount;
        ret[(int)ResourceType.Wood] = rockAmount;

        return ret;
    }

    protected override void setLevel(int level, bool init)
    {
        base.setLevel(level, init);
    }

}
