/*
 * Runs a level countdown display whose medal state drops from Gold to Silver to Bronze as time
 * runs out. Initialize(time, expertTime) sets the limits and resets the state and visuals, then
 * defers InitializeInternal, which fills the timer and places the tag at the silver bar's right
 * edge. The caller then assigns TimeLeft repeatedly. Its setter redraws the label and the active
 * bar, plays warning and time-up sounds, and moves to the next state at each threshold. The
 * parameterless Initialize resets the state and clears the label.
 */
using UnityEngine;

public class Clock : MonoBehaviour
{
    /// <summary>
    /// Values rise with the result, so Bronze, the worst, is 0.
    /// </summary>
    public enum ELevelTimeState
    {
        Bronze = 0,
        Silver,
        Gold,
    }

    // метка верхнего уровня
    public Vector2 m_ProgressPosition;
    // массив возможных объектов
    public ResFrame[] m_ResFrames;

    GuiBehavior m_Beh;
    // прогресс бар на золото
    private GuiProgressbar m_GoldProgress;
    // прогресс бар на серебро
    private GuiProgressbar m_SilverProgress;
    // ярлычёк
    SpriteRenderer m_Tag;

    // общее время уровня
    private float m_TimeLeft = 0f;
    // максимальное время уровня
    private float m_LevelTime = 0f;
    // максимальное время уровня на золото
    private float m_ExpertTime = 0f;
    // текст со временем
    public TMPro.TextMeshPro m_Label;

    /// <summary>
    /// Only the TimeLeft setter changes this after initialization, and it only ever moves toward
    /// Bronze.
    /// </summary>
    private ELevelTimeState m_LevelTimeState = ELevelTimeState.Gold;

    /// <summary>
    /// Seconds before a threshold when the one-shot warning sound fires.
    /// </summary>
    static float WARNING_DELAY   = 30.0f;
    /// <summary>
    /// Makes each warning play once per approach. It is cleared on every state change and whenever
    /// time climbs back out of the warning window.
    /// </summary>
    private bool  m_bWarningPlayed = false;

    void Awake()
    {
        m_Beh = GetComponent<GuiBehavior>();
        foreach( Transform t in transform )
        {
            switch( t.name )
            {
                case "gold":   m_GoldProgress      = t.GetComponent<GuiProgressbar>(); break;
                case "silver": m_SilverProgress    = t.GetComponent<GuiProgressbar>(); break;
                case "tag":    m_Tag               = t.GetComponent<SpriteRenderer>(); break;
            }
        }
    }

    public void Initialize( float time, float expertTime )
    {
        m_LevelTime      = time;
        // Stores the remaining-time threshold, not a duration. With time 120 and expertTime 90,
        // gold is lost once TimeLeft falls to 30, and the silver bar shows 30/120 = 0.25.
        m_ExpertTime     = time - expertTime;
        // In either frenzy mode the tag stays hidden.
        if( GameWorld.Instance.CoinFrenzy || GameWorld.Instance.AnimalFrenzy )
        {
            m_Tag.GetComponent<Renderer>().enabled = false;
        }
        else
        {
            m_Tag.GetComponent<Renderer>().enabled = true;
        }
        m_GoldProgress.GetComponent<Renderer>().enabled   = true;
        m_SilverProgress.Value                            = m_ExpertTime / m_LevelTime;
        m_Label.color                                     = new Color32(255, 255, 102, 255);
        m_Beh.Clickable                                   = false;
        m_LevelTimeState                                  = ELevelTimeState.Gold;
        m_bWarningPlayed                                  = false;
        Invoke( "InitializeInternal", 0 );
    }

    public void Initialize()
    {
        m_Beh.Clickable                                   = false;
        m_LevelTimeState                                  = ELevelTimeState.Gold;
        m_bWarningPlayed                                  = false;
        m_Label.text                                      = string.Empty;
        m_Tag.enabled                                     = false;
        m_GoldProgress.Value                              = m_GoldProgress.m_Width;
        m_GoldProgress.GetComponent<SpriteRenderer>().sortingOrder = 100;
    }

    void InitializeInternal()
    {
        TimeLeft = m_LevelTime;
        // Aligns the tag with the right edge of the silver bar, that is, its center plus half its
        // rendered width.
        m_Tag.transform.position = new Vector3(m_SilverProgress.transform.position.x + m_SilverProgress.GetComponent<Renderer>().bounds.extents.x, m_Tag.transform.position.y, m_Tag.transform.position.z);
    }

    public ELevelTimeState LevelTimeState
    {
        get
        {
            return m_LevelTimeState;
        }
    }


    public float TimeLeft
    {
        set
        {
            m_TimeLeft = value;
            // Once in Bronze the setter only stores the value, so the label keeps its last text
            // and color.
            if( m_LevelTimeState != ELevelTimeState.Bronze )
            {
                if( m_Label != null )
                {
                    // Negative time is shown as zero.
                    m_Label.text = Utils.TimeToString( value > 0 ? value : 0 );
                }
                if( m_LevelTimeState == ELevelTimeState.Gold )
                {
                    // Shows the fraction of the full level time that remains, for example 60/120 =
                    // 0.5.
                    m_GoldProgress.Value = m_TimeLeft / m_LevelTime;
                    // Dropping to the threshold ends Gold. Its sound plays once, and the tag and
                    // gold bar are hidden.
                    if( m_TimeLeft <= m_ExpertTime )
                    {
                        Singleton<AudioManager>.Instance.PlayFX( "g_timeup_gold", 1.0f );
                        m_LevelTimeState                                = ELevelTimeState.Silver;
                        m_bWarningPlayed                                = false;
                        if( m_Label != null ) m_Label.color             = new Color32(255, 255, 255, 255);
                        m_Tag.GetComponent<Renderer>().enabled          = false;
                        m_GoldProgress.GetComponent<Renderer>().enabled = false;
                    }
                    else if( m_TimeLeft <= m_ExpertTime + WARNING_DELAY )
                    {
                        if( !m_bWarningPlayed )
                        {
                            m_bWarningPlayed = true;
                            Singleton<AudioManager>.Instance.PlayFX( "g_time_short_gold", 1.0f );
                        }
                    }
                    else if( m_bWarningPlayed )
                    {
						if(m_bWarningPlayed)
                        m_bWarningPlayed = false;
                    }
                }
                else
                if( m_LevelTimeState == ELevelTimeState.Silver )
                {
                    m_SilverProgress.Value = m_TimeLeft / m_LevelTime;
                    // In expert mode, running out of time also fails the level, and the state
                    // still drops to Bronze.
                    if( m_TimeLeft <= 0 )
                    {
                        if( Singleton<SaveManager>.Instance.ProfileData.DifficultyMode == (int)SaveManager.DifficultyModes.ExpertMode)
                        {
                            GameWorld.Instance.OnLevelFailed();
                        }

                        Singleton<AudioManager>.Instance.PlayFX( "g_timeup_silver", 1.0f );
                        m_LevelTimeState                                   = ELevelTimeState.Bronze;
                        m_bWarningPlayed                                   = false;
                        if( m_Label != null ) m_Label.color                = new Color32(255, 0, 0, 255);
                        m_SilverProgress.GetComponent<Renderer>().enabled  = false;
                    }
                    else if( m_TimeLeft <= WARNING_DELAY )
                    {
                        // Alternates the label color every half second. At t=10.3, Ceil(20.6)=21
                        // is odd; at t=10.9, Ceil(21.8)=22 is even.
                        if( (int)Mathf.Ceil(m_TimeLeft * 2) % 2 == 0 )
                        {
                            m_Label.color                           = new Color(255, 0, 0, 255);
                        }
                        else
                        {
                            m_Label.color                           = new Color(255, 255, 255, 255);
                        }
                        if( !m_bWarningPlayed )
                        {
                            m_bWarningPlayed                       = true;
                            Singleton<AudioManager>.Instance.PlayFX("g_time_short_silver", 1.0f);
                        }
                    }
                    else if( m_bWarningPlayed )
                    {
                        if( m_Label != null ) m_Label.color     = new Color(255, 255, 255, 255);
                        m_bWarningPlayed                        = false;
                    }
                }
            }
        }
    }
}
