/*
 * Shows one in-game banner message at a time, taken from a localized string table indexed by
 * SubtitleType, inside a frame whose middle piece stretches to fit the text and whose east and
 * west caps follow its ends. Start caches the child parts, fills the table, creates seven resource
 * icons and leaves the banner inactive and transparent. show and showWithResources set the text,
 * resize the frame and start a fade-in. Update then counts m_TimePassed toward an automatic hide,
 * and until the level starts it turns the first accepted click or touch into the level start.
 * m_TimePassed is shared by the auto-hide delay and the click-to-start wait, and every show resets
 * it.
 */
using UnityEngine;
using TMPro;

public class IngameSubtitles : MonoBehaviour
{
    /// <summary>
    /// Values from NoAcess through UnloadHeli index m_Subtitles; None (-1) marks that nothing has
    /// been shown yet and Count sizes the table, so neither can be passed to show.
    /// </summary>
    public enum SubtitleType
    {
        None = -1,
        NoAcess,
        CantOpen,
        NoActors,
        NoWood,
        NoSeed,
        NoTool,
        NoRock,
        NoCash,
        NoAll,
        LevelCompleted,
        ClickToStart,
        NoTNT,
        MaxTNT,
        NoO2,
        MaxO2,
        Busy,
        NoStand,
        UnloadSailboat,
        UnloadHeli,
        Count,
    }

    public Vector2 m_SubtitlePosition = new Vector2();
    public float m_FadeInTime;
    public float m_FadeOutTime;
    /// <summary>
    /// Seconds after a show before Update calls hide; not applied when show is called with
    /// notAProblem true.
    /// </summary>
    public float m_FadeOutDelay;
    public Object m_ResourcePrefab;
    /// <summary>
    /// Local x shift of the text for Japanese and Chinese; m_RussianSubtitleOffset is the matching
    /// y shift for Russian.
    /// </summary>
    public float m_AsianSubtitleOffset = 5f;
    public float m_RussianSubtitleOffset = 2f;
    private Transform m_EastPart;
    private Transform m_WestPart;
    private TextMeshPro m_SubtitleText;
    private Renderer m_Renderer;
    /// <summary>
    /// Half width of the east cap with y and z zeroed, so adding it to a position moves only along
    /// x.
    /// </summary>
    private Vector3 m_SideExtents;
    /// <summary>
    /// True while an automatic hide is pending; cleared once the delay has elapsed.
    /// </summary>
    private bool m_IsFadeNeeded;
    /// <summary>
    /// Guards hide so that a second call does not restart the fade-out.
    /// </summary>
    private bool m_IsHidden;
    private float m_TimePassed;
    private string[] m_Subtitles;
    /// <summary>
    /// Once true, Update stops watching for the start click for the rest of this component's life.
    /// </summary>
    private bool m_hasLevelStarted;
    private SubtitleType m_CurrentSubtitleType;
    /// <summary>
    /// One icon per entry of m_ResourceFrameMap: the first five show ordinary lacking resources,
    /// index 5 shows TNT and index 6 shows oxygen.
    /// </summary>
    private GuiBehavior[] m_ResourceFrames = new GuiBehavior[7];
    /// <summary>
    /// FrameGlobal value given to each resource icon in order; its length must match
    /// m_ResourceFrames.
    /// </summary>
    private int[] m_ResourceFrameMap = new int[] { 0, 1, 2, 3, 9, 14, 17 };
    /// <summary>
    /// Gap between icons, multiplied by the banner's local x scale wherever it is added.
    /// </summary>
    private static float ResourceFrameInterval = 6f;

    private void Start()
    {
        LangManager lm = Singleton<LangManager>.Instance;
        m_IsFadeNeeded = false;
        m_TimePassed = 0f;
        m_IsHidden = true;
        m_hasLevelStarted = false;
        m_CurrentSubtitleType = SubtitleType.None;
        gameObject.transform.position = new Vector3(m_SubtitlePosition.x, m_SubtitlePosition.y, 0f);
        // Fallback text component, replaced below if a direct child is named ingameSubtitlesText.
        m_SubtitleText = gameObject.GetComponentInChildren<TextMeshPro>();
        m_SubtitleText.text = string.Empty;
        // Only direct children are scanned, matched by exact name; a child with none of these
        // names is ignored.
        foreach(Transform trans in gameObject.transform)
        {
            switch(trans.name)
            {
                case "ingameProblemMid":
                    m_Renderer = trans.GetComponent<Renderer>();
                    break;
                case "ingameProblemE":
                    m_EastPart = trans;
                    m_SideExtents = m_EastPart.GetComponent<Renderer>().bounds.extents;
                    m_SideExtents.z = m_SideExtents.y = 0f;
                    break;
                case "ingameProblemW":
                    m_WestPart = trans;
                    break;
                case "ingameSubtitlesText":
                    m_SubtitleText = trans.gameObject.GetComponent<TextMeshPro>();
                    m_SubtitleText.text = string.Empty;
                    break;
                default:
                    break;
            }
        }

        // Every value from NoAcess to UnloadHeli gets a localized string below, so any real
        // SubtitleType indexes a filled slot.
        m_Subtitles = new string[((int)SubtitleType.Count)];
        m_Subtitles[(int)SubtitleType.CantOpen] = lm.GetText("problemCantOpen");
        // Tablets read a different text key for the start prompt.
        if(MobileUtils.IsTablet)
        {
            m_Subtitles[(int)SubtitleType.ClickToStart] = lm.GetText("clickToStartClick");
        }
        else
        {
            m_Subtitles[(int)SubtitleType.ClickToStart] = lm.GetText("clickToStart");
        }

        m_Subtitles[(int)SubtitleType.LevelCompleted] = lm.GetText("levelCompleted");
        m_Subtitles[(int)SubtitleType.NoAcess] = lm.GetText("problemNoAccess");
        m_Subtitles[(int)SubtitleType.NoActors] = lm.GetText("problemNoActors");
        m_Subtitles[(int)SubtitleType.NoCash] = lm.GetText("problemNoManaCash");
        m_Subtitles[(int)SubtitleType.NoRock] = lm.GetText("problemNoManaRock");
        m_Subtitles[(int)SubtitleType.NoSeed] = lm.GetText("problemNoManaSeed");
        m_Subtitles[(int)SubtitleType.NoTool] = lm.GetText("problemNoManaTool");
        m_Subtitles[(int)SubtitleType.NoWood] = lm.GetText("problemNoManaWood");
        m_Subtitles[(int)SubtitleType.NoTNT]  = lm.GetText("problemNoManaTNT");
        m_Subtitles[(int)SubtitleType.MaxTNT] = lm.GetText("problemMaximumTNT");
        m_Subtitles[(int)SubtitleType.NoO2]   = lm.GetText("problemNoManaO2");
        m_Subtitles[(int)SubtitleType.MaxO2]  = lm.GetText("problemMaximumO2");
        m_Subtitles[(int)SubtitleType.Busy]   = lm.GetText("problemBusy");
        m_Subtitles[(int)SubtitleType.NoStand] = lm.GetText("problemNoManaStand");
        m_Subtitles[(int)SubtitleType.UnloadHeli] = lm.GetText("problemUnloadHeli");
        m_Subtitles[(int)SubtitleType.UnloadSailboat] = lm.GetText("problemUnloadSailboat");
        
        m_Subtitles[(int)SubtitleType.NoAll] = lm.GetText("problemNoManaAll");

        // The banner starts inactive; show and showWithResources reactivate it, while hide leaves
        // it active.
        gameObject.SetActive(false);

        // Icons are parented to the banner so they move and scale with it, and they stay invisible
        // until showWithResources picks them.
        for (int i = 0; i < m_ResourceFrames.Length; ++i)
        {
            GameObject g = Instantiate(m_ResourcePrefab,
                    gameObject.transform.position,
                    gameObject.transform.rotation) as GameObject;
            g.transform.parent = transform;
            g.transform.localScale = Vector3.one;
            Utils.SetVisible(g, false);
            m_ResourceFrames[i] = g.GetComponent<GuiBehavior>();
            m_ResourceFrames[i].FrameGlobal = m_ResourceFrameMap[i];
        }
            
        // Sets the starting opacity to zero, the value the first fade-in starts from.
        Utils.SetOpacity(gameObject, 0f, true);
    }

    private void OnDestroy()
    {
    }

    private void Update()
    {
        // Auto-hide: show resets m_TimePassed, and once it reaches m_FadeOutDelay the banner fades
        // out a single time.
        if (m_IsFadeNeeded)
        {
            m_TimePassed += Time.deltaTime;

            if (m_TimePassed >= m_FadeOutDelay)
            {
                m_IsFadeNeeded = false;
                hide();
            }
        }

        // Runs only before the level starts and only after some message has been shown; a click or
        // touch that does not hit GUI while the pause menu is hidden starts the level and raises
        // LevelStarted.
        if (!m_hasLevelStarted && m_CurrentSubtitleType != SubtitleType.None)
        {
            // The start prompt ignores clicks until m_FadeInTime has passed since it was shown, so
            // a click made while it is still appearing does nothing; Escape is forwarded to the
            // in-game menu unless a dialogue menu is open.
            if (m_CurrentSubtitleType == SubtitleType.ClickToStart)
            {
                if (Input.GetKeyUp(KeyCode.Escape) && !IngameMenu.Instance.IsDialogueMenuActive)
                {
                    IngameMenu.Instance.OnEscPressed();
                }

                m_TimePassed += Time.deltaTime;

                if (m_TimePassed > m_FadeInTime)
                {
                    if (Input.GetMouseButtonUp(0) || Input.touchCount > 0)
                    {
                        if(!Singleton<SortedRaycastManager>.Instance.InteractWithGui() && !IngameMenu.Instance.MenuButton.PauseMenu.Visible)
                        {
                            levelStarted();
                            Singleton<EventManager>.Instance.Trigger(GameEvent.LevelStarted, null);
                        }
                    }
                }
            }
            else if (Input.GetMouseButtonUp(0) || Input.touchCount > 0)
            {
                // For any other message there is no waiting period: the first qualifying click
                // starts the level.
                if(!Singleton<SortedRaycastManager>.Instance.InteractWithGui() && !IngameMenu.Instance.MenuButton.PauseMenu.Visible)
                {
                    levelStarted();
                    Singleton<EventManager>.Instance.Trigger(GameEvent.LevelStarted, null);
                }
            }
        }
    }

    /// <summary>
    /// Shows a plain message: icons are hidden, the text offset is reset and then moved for the
    /// current language, and the frame is sized to the text. With notAProblem true, the message
    /// stays until hide is called or another show replaces it.
    /// </summary>
    public void show(SubtitleType type, bool notAProblem = false)
    {
        for (int i = 0; i < m_ResourceFrames.Length; ++i)
        {
            Utils.SetVisible(m_ResourceFrames[i].gameObject, false);
        }

        // Resetting first keeps the language offsets from adding up across calls.
        m_SubtitleText.transform.localPosition = new Vector3(0f, 0f, 0f);

        if (Singleton<LangManager>.Instance.IsJapanese || Singleton<LangManager>.Instance.IsChinese)
        {
            m_SubtitleText.transform.localPosition = new Vector3(m_AsianSubtitleOffset, 0f, 0f);
        }
        else if (Singleton<LangManager>.Instance.IsRussian)
        {
            m_SubtitleText.transform.localPosition = new Vector3(0f, m_RussianSubtitleOffset, 0f);
        }
        else if (Singleton<LangManager>.Instance.IsSpanish || Singleton<LangManager>.Instance.IsFrench || Singleton<LangManager>.Instance.IsPortuguese)
        {
            m_SubtitleText.transform.localPosition = new Vector3(0f, -2f, 0f);
        }

        m_SubtitleText.text = m_Subtitles[(int)type];
        gameObject.SetActive(true);
        // Must come after setting the text and activating, because positionFrame measures the
        // rendered text.
        positionFrame();
        m_IsFadeNeeded = !notAProblem;
        m_TimePassed = 0f;
        m_CurrentSubtitleType = type;
        m_IsHidden = false;

        // Cancelling a running fade-out keeps it from overriding this fade-in.
        if (LeanTween.isTweening(gameObject)) 
                LeanTween.cancel(gameObject);

        Utils.LeanFadeTo(gameObject, 1f, m_FadeInTime, true, true, LeanTweenType.linear);
    }

    /// <summary>
    /// Shows the NoAll text followed by one icon for each lacking resource, each labelled with its
    /// amount. It then centers the text and icons together and widens the frame by their width;
    /// type is only stored for Update and does not choose the text.
    /// </summary>
    public void showWithResources(ObjectBase obj, SubtitleType type, bool notAProblem = false)
    {
        m_SubtitleText.transform.localPosition = Vector3.zero;
        // Read by icon position 0 to 4; the last two icons use special costs instead.
        int[] resources = Singleton<ResourceManager>.Instance.GetLackingResources(obj.getObjectCosts());
        m_SubtitleText.text = m_Subtitles[(int)SubtitleType.NoAll];
        gameObject.SetActive(true);
        int visibleResFrames = 0;
        float totalWidth = 0f;

        for (int i = 0; i < m_ResourceFrames.Length; ++i)
        {
            GuiBehavior resFrame = m_ResourceFrames[i];
            Utils.SetVisible(resFrame.gameObject, false);
            int amount = 0;
            int le = 0;

            // TNT icon: shown only when the object has a TNT cost and amount = -cost - stock is
            // positive. For example, a cost of -5 with stock 2 gives 3, while stock 5 gives 0 and
            // the icon stays hidden; the oxygen icon below follows the same rule.
            if (i == m_ResourceFrames.Length - 2)
            {
                if (obj.getObjectSpecialCosts()[(int)SpecialResourceType.TNT] == 0)
                    continue;
                if (resFrame.transform.parent == null)
                    continue;

                amount = -obj.getObjectSpecialCosts()[(int)SpecialResourceType.TNT]
                    - Singleton<ResourceManager>.Instance.GetSpecialResource(SpecialResourceType.Tnt);

                if (amount <= 0)
                    continue;

                resFrame.TMProLabel.text = amount.ToString();
            }
            else if (i == m_ResourceFrames.Length - 1)
            {
                if(obj.getObjectSpecialCosts()[(int)SpecialResourceType.Oxygen] == 0)
                    continue;
                if(resFrame.transform.parent == null)
                    continue;

                le = -obj.getObjectSpecialCosts()[(int)SpecialResourceType.Oxygen]
                    - Singleton<ResourceManager>.Instance.GetSpecialResource(SpecialResourceType.Oxygen);

                if (le <= 0)
                    continue;

                resFrame.TMProLabel.text = le.ToString();
            }
            else
            {
                if(resources[i] == 0)
                    continue;
                if(resFrame.transform.parent == null)
                    continue;

                resFrame.TMProLabel.text = resources[i].ToString();
            }

            // The label mesh is rebuilt first so its renderer bounds reflect the new number before
            // the width is measured.
            resFrame.TMProLabel.ForceMeshUpdate();

            // Width of the icon plus its label, converted from world bounds into the banner's
            // local units.
            float frameWidth = (resFrame.GetComponent<Renderer>().bounds.size.x + resFrame.TMProLabel.GetComponent<Renderer>().bounds.size.x)
                / transform.localScale.x;

            m_SubtitleText.ForceMeshUpdate();
            // Each icon starts past the text's right edge (half its local width), plus its own
            // width minus 8, shifted by the running totalWidth. At scale 1, with text 40 wide and
            // two icons 10 wide, the first icon lands at 20+10-8 = 22 and totalWidth becomes 16;
            // the second lands at 38 and totalWidth becomes 32.
            float startPos = m_SubtitleText.GetComponent<Renderer>().bounds.size.x / transform.localScale.x * 0.5f + frameWidth - 8f;
            var centerPos = new Vector3(startPos, 0f);
            centerPos += new Vector3(totalWidth, 0f);
            resFrame.transform.localPosition = centerPos;
            totalWidth += frameWidth + ResourceFrameInterval * transform.localScale.x;
            Utils.SetVisible(resFrame.gameObject, true);
            ++visibleResFrames;
        }

        // Drops half of the last gap, then shifts the text and every icon left by half the total
        // so the group is centered. Continuing the example, 32-3 = 29 and everything moves 14.5
        // left, putting the text at -14.5 and the icons at 7.5 and 23.5.
        totalWidth -= ResourceFrameInterval * transform.localScale.x / 2f;
        foreach (GuiBehavior resFrame in m_ResourceFrames)
            resFrame.transform.localPosition -= new Vector3(totalWidth / 2f, 0f);

        m_SubtitleText.transform.localPosition -= new Vector3(totalWidth / 2f, 0f);

        // The middle piece is widened by that total on top of the text width.
        positionFrame(totalWidth);

        m_IsFadeNeeded = !notAProblem;
        m_TimePassed = 0f;
        m_CurrentSubtitleType = type;
        m_IsHidden = false;

        if (LeanTween.isTweening(gameObject))
                LeanTween.cancel(gameObject);

        Utils.LeanFadeTo(gameObject, 1f, m_FadeInTime, true, true, LeanTweenType.linear);
    }

    /// <summary>
    /// Only fades out; the object stays active, and a later show cancels this fade.
    /// </summary>
    public void hide() 
    {
        if (m_IsHidden)
            return;

        m_IsHidden = true;

        if (LeanTween.isTweening(gameObject))
                LeanTween.cancel(gameObject);

        Utils.LeanFadeTo(gameObject, 0f, m_FadeOutTime, true, true, LeanTweenType.linear);
    }

    /// <summary>
    /// Stretches the middle piece to the text width plus offset (a local width converted by the x
    /// scale) and places the caps just outside its ends.
    /// </summary>
    private void positionFrame(float offset = 0)
    {
        m_SubtitleText.ForceMeshUpdate();
        float width = m_SubtitleText.GetComponent<Renderer>().bounds.size.x + offset * transform.localScale.x;
        // Adds width modulo 2, so an odd whole width becomes even: 37 becomes 38, while 36 stays
        // 36.
        width += width % 2f;

        var scale = m_Renderer.transform.localScale;
        // Ratio of the wanted width to the current width; scaling x by it makes the middle's
        // bounds match. For example, a current width of 20 and a wanted width of 38 give k = 1.9.
        float k = width / m_Renderer.bounds.size.x;
        scale = new Vector3(scale.x * k, scale.y, scale.z);
        m_Renderer.transform.localScale = scale;

        var extents = m_Renderer.bounds.extents;
        extents.y = extents.z = 0f;
        var center = m_Renderer.bounds.center;

        // The caps are placed from extents measured before this small extra stretch, so the middle
        // reaches slightly under them.
        scale = new Vector3(scale.x + 0.01f, scale.y, scale.z);
        m_Renderer.transform.localScale = scale;
        // Each cap's center sits one cap half-width beyond the middle's edge, so the cap's inner
        // edge meets that edge.
        m_EastPart.position = center + extents + m_SideExtents;
        m_WestPart.position = center - extents - m_SideExtents;
    }

    /// <summary>
    /// Called only from Update while m_hasLevelStarted is false, so it runs at most once. It fades
    /// only the start prompt, leaving other messages to their own timer, and then triggers the
    /// scene's Van unless ThiefMode, ExploraMode or CoinFrenzy is set.
    /// </summary>
    private void levelStarted()
    {
        m_hasLevelStarted = true;
        // Resetting the shared counter restarts any pending auto-hide delay from this moment.
        m_TimePassed = 0f;

        if (m_CurrentSubtitleType == SubtitleType.ClickToStart)
        {
            // This fade does not set m_IsHidden, so a later hide still runs its own fade-out.
            Utils.LeanFadeTo(gameObject, 0f, m_FadeOutTime, true, true, LeanTweenType.linear);
        }

        if (GameWorld.Instance != null 
                && !GameWorld.Instance.ThiefMode
                && !GameWorld.Instance.ExploraMode
                && !GameWorld.Instance.CoinFrenzy)
        {
            Van van = Object.FindObjectOfType<Van>();

            if (van != null)
                van.triggerResgen();
        }
    }

    /// <summary>
    /// Turns every renderer under the banner on or off, leaving opacity and active state as they
    /// are.
    /// </summary>
    private void showComponents(bool isTrue)
    {
        Renderer[] components = gameObject.GetComponentsInChildren<Renderer>();

        foreach(Renderer component in components)
            component.enabled = isTrue;
    }
}
