using UnityEngine;
using TMPro;
using System.Collections;
using System.Collections.Generic;

public class DialogueMenu : MonoBehaviour
{
	/// <summary>
	/// Durations in seconds: the matte slide-out, the slide-in for intro and for other ids, and
	/// every side fade.
	/// </summary>
	private static float MATTE_HIDE_TIME = 0.6f;
	private static float MATTE_INTRO_SHOW_TIME = 1.0f;
    private static float MATTE_OUTRO_SHOW_TIME = 1.0f;
	private static float BLEND_TIME = 0.2f;

    /// <summary>
    /// Set only when the "e09begin" dialogue ends, in OnSpecialDialogueEnd.
    /// </summary>
    public bool isE09Done() { return e09done; }

    [HideInInspector]
    public float m_LumiaOffset;
    /// <summary>
    /// Captured once in Awake so LumiaGUICorrection always works from this base and repeated calls
    /// don't stack offsets.
    /// </summary>
    private Vector2 m_SkipButtonDefaultRspOffset;
    private ScreenOrientation m_LastScreenOrientation;

    public GameObject BoomFlower;
    public GameObject BoomFlowerGrow;
    public GameObject BoomDiamond;

    /// <summary>
    /// Id of the dialogue being played. PlayDialogue overwrites it, and PlayNextDialogue replays
    /// whatever it holds.
    /// </summary>
    private string m_dialogueId = "a01intro";
    /// <summary>
    /// Set to "a06Hangar" by the a06ShowHangar special event, so that HideDialogueWindow also hides
    /// the hangar when the window closes.
    /// </summary>
    private string m_currentEvent = string.Empty;

    // public functions
	public bool IsDialogueActive { get { return m_IsDialogueActive; } }

    // private variables
    private GameObject m_characterLeft;
    private GameObject m_characterRight;
	private GameObject m_dialogueUp;
    private GameObject m_dialogueDown;
	private GameObject m_fieldForLeft;
	private GameObject m_fieldForRight;
    private TextMeshPro m_nameForLeft;
    private TextMeshPro m_nameForRight;
    private TextMeshPro m_textForLeft;
	private TextMeshPro m_textForRight;
    private GameObject m_skipButton;

    private int m_currentDialogueId;
	/// <summary>
	/// The previous line's side, character, name and text. UpdateDialogueFields compares against
	/// these to choose a crossfade.
	/// </summary>
	private bool m_prevLeft;
	private string m_prevCharacter;
	private string m_prevName;
	private string m_prevDialogue;
    /// <summary>
    /// m_dialSpecialEvent holds the special tag of the line on screen. On the next click
    /// ShowNextDialogue moves it here, clears it and runs it instead of advancing.
    /// </summary>
    private string m_prevSpecialEvent;
    private string m_dialSpecialEvent;
    /// <summary>
    /// Full-screen click area, sized in ShowDialogueWindow. It is enabled only from window show
    /// until OnHiddenDialogueWindow.
    /// </summary>
    private BoxCollider2D m_clickDetector;
    /// <summary>
    /// True from the first shown line until HideDialogueWindow starts. Clicks are ignored while it
    /// is false.
    /// </summary>
    private bool m_canClick;
    /// <summary>
    /// Set by the skip button. The a05results and e09finale end handlers and KillDiamond read it.
    /// </summary>
    private bool m_skipped;
    /// <summary>
    /// Blocks clicks during the same-side fade-out. Otherwise OnSortedMouseUp's StopAllCoroutines
    /// would kill the coroutine before the new speaker fades in.
    /// </summary>
    private bool m_fadeSameSideSkipped;

    /// <summary>
    /// Makes SetUpa06FinalEscape run only once, because both a special event and HideDialogueWindow
    /// call it.
    /// </summary>
    private bool a06EscapeSetUp;

    private bool e09done;
    private bool e09IsDiamondHidden;

    private CameraPinch m_CameraPinch;
    /// <summary>
    /// Holds the pinch component's enabled state from before the window opened, which
    /// HideDialogueWindow restores.
    /// </summary>
    private bool m_CameraPinchEnabled;


    /// <summary>
    /// Sprite bookkeeping: UpdateDialogueFields queues m_CurrentSprite into m_SpriteToUnload and
    /// unloads the queued texture one line later, and OnHiddenDialogueWindow unloads both.
    /// </summary>
    private Sprite m_CurrentSprite;
    private Sprite m_SpriteToUnload;

    private bool m_IsDialogueActive;
    /// <summary>
    /// Plant frames recorded by KillAllPlants in visit order: Wood, Rock, Special, Pot for i =
    /// 1..3, giving 12 entries. FixAllPlantsInt replays them in the same order.
    /// </summary>
    private List<int> m_PlantsList;

	/// <summary>
	/// Caches children by exact name, so renamed children leave their field null. Both side panels
	/// start transparent and inactive, their labels get localized fonts, and the continue prompts
	/// get localized text.
	/// </summary>
	void Awake()
	{
		foreach (Transform child in transform)
		{
			switch (child.name)
			{
			case "characterLeft":
                m_characterLeft = child.gameObject;
				break;
			case "characterRight":
                m_characterRight = child.gameObject;
				break;
			case "dialogueDown":
                m_dialogueDown = child.gameObject;
				break;
			case "dialogueUp":
                m_dialogueUp = child.gameObject;
				break;
			case "fieldForRight":
				m_fieldForRight = child.gameObject;
                // Opacity 0 here means the first fade-in in SetDialogueFields starts from fully
                // transparent.
                Utils.SetOpacity(m_fieldForRight, 0.0f);
                m_fieldForRight.SetActive(false);
                foreach (Transform child2 in m_fieldForRight.transform)
                {
                    switch (child2.name)
                    {
                    case "nameForRight":
                        m_nameForRight = child2.GetComponent<TextMeshPro>();
                        Utils.LocalizeTMProFont(m_nameForRight);
                        break;
                    case "textForRight":
                        m_textForRight = child2.GetComponent<TextMeshPro>();
                        Utils.LocalizeTMProFont(m_textForRight);
                        break;
                    case "continueForRight":
                        child2.GetComponent<TextMeshPro>().text = Singleton<LangManager>.Instance.GetText("clickToContinueClick");
                        Utils.LocalizeTMProFont(child2.GetComponent<TextMeshPro>());
                        break;
                    }

				}
				break;
			case "fieldForLeft":
				m_fieldForLeft = child.gameObject;
                Utils.SetOpacity(m_fieldForLeft, 0.0f);
                m_fieldForLeft.SetActive(false);
                foreach (Transform child2 in m_fieldForLeft.transform)
                {
                    switch (child2.name)
                    {
                    case "nameForLeft":
                        m_nameForLeft = child2.GetComponent<TextMeshPro>();
                        Utils.LocalizeTMProFont(m_nameForLeft);
                        break;
                    case "textForLeft":
                        m_textForLeft = child2.GetComponent<TextMeshPro>();
                        Utils.LocalizeTMProFont(m_textForLeft);
                        break;
                    case "continueForLeft":
                        child2.GetComponent<TextMeshPro>().text = Singleton<LangManager>.Instance.GetText("clickToContinueClick");
                        Utils.LocalizeTMProFont(child2.GetComponent<TextMeshPro>());
                        break;
                    }
                }
				break;
			case "button":
				m_skipButton = child.gameObject;
                // Stores the responsive offset before any orientation correction changes it.
                m_SkipButtonDefaultRspOffset = m_skipButton.GetComponent<GuiResponsive>().Offset;
                m_skipButton.SetActive(false);
				// Same effect as SkipAction: mark the dialogue skipped and close the window.
				m_skipButton.GetComponent<GuiBehavior>().OnMouseClick = delegate(GuiBehavior gui)
					{
                        m_skipped = true;
                        StartCoroutine(HideDialogueWindow());
					};
                // The button stays unclickable until ShowFirstDialogue enables its collider, so it
                // can't fire during the matte slide-in.
                m_skipButton.GetComponent<PolygonCollider2D>().enabled = false;
                TextMeshPro buttonTxt = m_skipButton.transform.FindChild("label").GetComponent<TextMeshPro>();
                buttonTxt.text = Singleton<LangManager>.Instance.GetText("dialogueSkipButton");
                Utils.LocalizeTMProFont(buttonTxt);
                Utils.SetOpacity(m_skipButton, 0.0f);
                Utils.Hide(buttonTxt);
				break;
			}
		}


        // The BoxCollider2D on this object is the click-to-continue area. It is off until
        // ShowDialogueWindow sizes and enables it.
        m_clickDetector = GetComponent<BoxCollider2D>();
        m_clickDetector.enabled = false;

        m_CameraPinch = FindObjectOfType<CameraPinch>();

		m_currentEvent = string.Empty;
		m_currentDialogueId = 0;
        e09done = false;

        m_IsDialogueActive = false;
    }

    void Start()
    {
        
    }

    void Update()
    {
    }

    /// <summary>
    /// LandscapeLeft shifts the skip button left by m_LumiaOffset from the stored default, and
    /// LandscapeRight restores the default. Other orientations leave it unchanged. Example: default
    /// x 40 with offset 10 gives x 30 in LandscapeLeft.
    /// </summary>
    public void LumiaGUICorrection()
    {
        if (Screen.orientation == ScreenOrientation.LandscapeLeft)
        {
            m_skipButton.GetComponent<GuiResponsive>().Offset = new Vector2(m_SkipButtonDefaultRspOffset.x - m_LumiaOffset, m_SkipButtonDefaultRspOffset.y);
        }
        else if (Screen.orientation == ScreenOrientation.LandscapeRight)
        {
            m_skipButton.GetComponent<GuiResponsive>().Offset = new Vector2(m_SkipButtonDefaultRspOffset.x, m_SkipButtonDefaultRspOffset.y);
        }
    }
    // for code-started dialogues
    public void PlayDialogue(string dialogueId)
    {
        // An empty id is logged and nothing else happens, so no part of the overlay is activated.
        if (dialogueId == string.Empty)
        {
            Debug.LogError("CRITICAL FAIL! No dialogue triggered to play!");
            return;
        }
        // Object collisions stay suppressed until OnHiddenDialogueWindow clears this flag.
        ObjectBase.IgnoreCollisionsOnObjects = true;

        // For "e09outro" the plant wipe starts right away and runs alongside the window animation.
        if (dialogueId == "e09outro")
            StartCoroutine(KillAllPlants());

        // Parts are made transparent before activation so they don't flash at full opacity.
        Utils.SetOpacity(m_skipButton, 0.0f);
        Utils.SetOpacity(m_fieldForLeft, 0.0f);
        Utils.SetOpacity(m_fieldForRight, 0.0f);

        m_skipButton.SetActive(true);
        m_fieldForLeft.SetActive(true);
        m_fieldForRight.SetActive(true);
        m_characterLeft.SetActive(true);
        m_characterRight.SetActive(true);

        m_skipped = false;
        m_currentDialogueId = 0;
		m_dialogueId = dialogueId;

		m_IsDialogueActive = true;

		StartCoroutine(ShowDialogueWindow());
    }

	public IEnumerator ShowDialogueWindow()
	{
		float showTime = 0.0f;
        
		// Any id containing "intro" uses the intro slide time. Both constants are 1.0 s as
		// defined, so this only matters if one changes.
		if (m_dialogueId.Contains("intro"))
		{
			showTime = MATTE_INTRO_SHOW_TIME;
		}
        else
        {
		    showTime = MATTE_OUTRO_SHOW_TIME;
        } 

        // Sizes against the camera tagged "GuiCamera", falling back to Camera.main when no such
        // object exists.
        GameObject cameraObject = GameObject.FindWithTag("GuiCamera");    
        Camera camera = null;
        if (cameraObject != null)
        {
            camera = cameraObject.GetComponent<Camera>();
        }
        else
        {
            camera = Camera.main;
        }

        // Visible height is twice the orthographic size, and width follows the screen aspect,
        // padded by 10 and multiplied by 5. Example: size 384 on 1024x768 gives height 768 and
        // width (1024 + 10) * 5 = 5170. The mattes get x scale 5170 and the click area 5170 x 768.
        float height = camera.orthographicSize * 2;
        float width = height * Screen.width / Screen.height;
        width += 10.0f;
        width *= 5;
        m_dialogueUp.transform.localScale = new Vector3(width, 115, 1);
        m_dialogueDown.transform.localScale = new Vector3(width, 115, 1);
        
        m_clickDetector.size = new Vector2(width, height);
        m_clickDetector.enabled = true;

        // After a 0.1 s delay the mattes slide to y = +330 and -330 over showTime.
        // HideDialogueWindow later moves them back out to +450 and -450.
        LeanTween.move(m_dialogueUp, new Vector3(0, 330, 0), showTime).setUseEstimatedTime(true).setDelay(0.1f);
        LeanTween.move(m_dialogueDown, new Vector3(0, -330, 0), showTime).setUseEstimatedTime(true).setDelay(0.1f);

        if (m_CameraPinch != null)
        {
            m_CameraPinchEnabled = m_CameraPinch.enabled;
            m_CameraPinch.enabled = false;
        } 

        // Real-time wait, so the sequence completes even when Time.timeScale is 0.
        yield return StartCoroutine(WaitForRealSeconds(showTime));

		Utils.SetVisible(m_fieldForLeft, true);
		Utils.SetVisible(m_fieldForRight, true);

		ShowFirstDialogue();
	}

    /// <summary>
    /// Fades one side's panel and portrait together to alpha over time. It is called with 1 to show
    /// a side and 0 to clear both sides before a "_Wait" event.
    /// </summary>
    public void BlendSideDialogueFields(bool left, float alpha, float time)
    {
        string sideString = left ? "Left" : "Right";
        Transform fieldFor = transform.FindChild("fieldFor" + sideString);

        Utils.LeanFadeTo(fieldFor.gameObject, alpha, time, true, true, LeanTweenType.linear);
        Utils.LeanFadeTo(transform.FindChild("character" + sideString).gameObject, alpha, time, true, true, LeanTweenType.linear);

    }

	public void ShowFirstDialogue()
	{
		Utils.SetOpacity(m_skipButton, 1.0f);
		m_skipButton.GetComponent<PolygonCollider2D>().enabled = true;

		m_currentDialogueId++;

        bool left = Singleton<DialogueManager>.Instance.GetData(m_dialogueId, m_currentDialogueId).Left;
        string character = Singleton<DialogueManager>.Instance.GetData(m_dialogueId, m_currentDialogueId).Character;
        string name = Singleton<DialogueManager>.Instance.GetData(m_dialogueId, m_currentDialogueId).Name;
        string dialogue = Singleton<DialogueManager>.Instance.GetData(m_dialogueId, m_currentDialogueId).Dialogue;
        string dialSpecial = Singleton<DialogueManager>.Instance.GetData(m_dialogueId, m_currentDialogueId).DialSpecial;

        // This line's special tag is not run now. It runs on the next click.
        m_dialSpecialEvent = dialSpecial;
        name = Singleton<LangManager>.Instance.GetText("dial_"+ name);

		SetDialogueFields(left, character, name, dialogue);

		m_prevLeft = left;
		m_prevCharacter = character;
		m_prevName = name;
		m_prevDialogue = dialogue;

		m_canClick = true;
	}

    public void SetDialogueFields(bool left, string character, string name, string text)
	{
        Sprite spriteToUse = Resources.Load<Sprite>("game/menu/dialogueMenu/images/Dial" + character);

        m_CurrentSprite = m_SpriteToUnload;

        // If the sprite queued for unloading is the one just loaded for display, it leaves the
        // queue so its texture stays loaded.
        if (m_SpriteToUnload == spriteToUse)
        {
            m_SpriteToUnload = null;
        }

        if (left)
		{
			m_nameForLeft.text = name;
			m_textForLeft.text = text;
            m_characterLeft.GetComponent<SpriteRenderer>().sprite = spriteToUse;
		}
		else
		{
			m_nameForRight.text = name;
			m_textForRight.text = text;
            m_characterRight.GetComponent<SpriteRenderer>().sprite = spriteToUse;
		}

		// Fades the speaking side's panel and portrait up to full opacity over BLEND_TIME.
		BlendSideDialogueFields(left, 1.0f, BLEND_TIME);
	}

	public IEnumerator ShowNextDialogue()
	{
        // A pending special event consumes this click in place of advancing. With a "_Wait"
        // suffix, the suffix is stripped, both sides fade out and the event runs after BLEND_TIME.
        // Example: "a06ShowHangar_Wait" becomes "a06ShowHangar".
        if (m_dialSpecialEvent != string.Empty)
        {
            m_prevSpecialEvent = m_dialSpecialEvent;
            m_dialSpecialEvent = string.Empty;

            if (m_prevSpecialEvent.Contains("_Wait"))
            {
                m_prevSpecialEvent = m_prevSpecialEvent.Replace("_Wait", string.Empty);
                BlendSideDialogueFields(true, 0, BLEND_TIME);
                BlendSideDialogueFields(false, 0, BLEND_TIME);
                yield return StartCoroutine(WaitForRealSeconds(BLEND_TIME));

                PerformSpecialEvent();
            }
            else
            {
                PerformSpecialEvent();
            }

            // Events that call ShowDialogueAfterHangar advance on their own. For e09diamond and
            // e09FlowersGrow the next click advances, because the tag is now cleared.
            yield break;
        }


		m_currentDialogueId++;

		var dialogueData = Singleton<DialogueManager>.Instance.GetData(m_dialogueId, m_currentDialogueId);

        // end
        if (dialogueData == null)
        {
            StartCoroutine(HideDialogueWindow());
            yield break;
        }
        // show next
        else
        {
            bool left = Singleton<DialogueManager>.Instance.GetData(m_dialogueId, m_currentDialogueId).Left;
            string character = Singleton<DialogueManager>.Instance.GetData(m_dialogueId, m_currentDialogueId).Character;
            string name = Singleton<DialogueManager>.Instance.GetData(m_dialogueId, m_currentDialogueId).Name;
            string dialogue = Singleton<DialogueManager>.Instance.GetData(m_dialogueId, m_currentDialogueId).Dialogue;
            string dialSpecial = Singleton<DialogueManager>.Instance.GetData(m_dialogueId, m_currentDialogueId).DialSpecial;

            m_dialSpecialEvent = dialSpecial;
            name = Singleton<LangManager>.Instance.GetText("dial_" + name);

            // Must run before the m_prev* fields are overwritten below, because it compares the
            // new line against them.
            UpdateDialogueFields(left, character, name, dialogue);

            m_prevLeft = left;
            m_prevCharacter = character;
            m_prevName = name;
            m_prevDialogue = dialogue;
        }
        PostPerformSpecialEvent();
	}

	/// <summary>
	/// Unloads the texture queued one line earlier, then queues the current sprite.
	/// </summary>
	public void UpdateDialogueFields(bool left, string character, string name, string text)
	{
        if (m_SpriteToUnload != null)
        {
            Resources.UnloadAsset(m_SpriteToUnload.texture);
            m_SpriteToUnload = null;
        }
        m_SpriteToUnload = m_CurrentSprite;
        
        // The character check comes first, so the same character keeps its portrait and only the
        // text changes. A new character on the same side fades out and back in. A new character on
        // the other side swaps sides.
        if (m_prevCharacter == character)
        {
			CrossfadeSameCharacterSameSide(left, text);
		}
		else if (m_prevLeft == left)
		{
			StartCoroutine(CrossfadeDifCharacterSameSide(left, character, name, text));
		}
		else
		{
			CrossfadeFull(left, character, name, text);
		}
	}

	/// <summary>
	/// Changes only the text on the given side, leaving name and portrait as they are. The unload
	/// queue is cleared because the portrait stays in use. The returned BLEND_TIME is not used by
	/// UpdateDialogueFields.
	/// </summary>
	public float CrossfadeSameCharacterSameSide(bool left, string text)
	{
        m_SpriteToUnload = null;
		if (left)
		{
			m_textForLeft.text = text;
		}
		else
		{
			m_textForRight.text = text;
		}
		return BLEND_TIME;
	}

	public IEnumerator CrossfadeDifCharacterSameSide(bool left, string character, string name, string text)
    {
        string side = left ? "Left" : "Right";
        Transform fieldFor = transform.FindChild("fieldFor" + side);
        // Cancels running tweens on the name, text and portrait, so the fade-out isn't fought by
        // an unfinished fade-in. The panel itself stays visible.
        LeanTween.cancel(fieldFor.FindChild("nameFor" + side).gameObject);
        LeanTween.cancel(fieldFor.FindChild("textFor" + side).gameObject);
        LeanTween.cancel(transform.FindChild("character" + side).gameObject);

        Utils.LeanFadeTo(fieldFor.FindChild("nameFor" + side).gameObject, 0, BLEND_TIME, true, true, LeanTweenType.linear);
        Utils.LeanFadeTo(fieldFor.FindChild("textFor" + side).gameObject, 0, BLEND_TIME, true, true, LeanTweenType.linear);
        Utils.LeanFadeTo(transform.FindChild("character" + side).gameObject, 0, BLEND_TIME, true, true, LeanTweenType.linear);

		// The new line is stored so it can be read back after the wait. m_fadeSameSideSkipped
		// blocks clicks for that BLEND_TIME.
		m_prevLeft = left;
		m_prevCharacter = character;
		m_prevName = name;
		m_prevDialogue = text;

        m_fadeSameSideSkipped = true;
        yield return StartCoroutine(WaitForRealSeconds(BLEND_TIME));
        m_fadeSameSideSkipped = false;

        side = m_prevLeft ? "Left" : "Right";
        fieldFor = transform.FindChild("fieldFor" + side);
        // Cancels the fade-out tweens before SetDialogueFields fades the new speaker in to 1.
        LeanTween.cancel(fieldFor.FindChild("nameFor" + side).gameObject);
        LeanTween.cancel(fieldFor.FindChild("textFor" + side).gameObject);
        LeanTween.cancel(transform.FindChild("character" + side).gameObject);

        SetDialogueFields(m_prevLeft, m_prevCharacter, m_prevName, m_prevDialogue);
	}

	public void CrossfadeFull(bool left, string character, string name, string text)
	{
		// Side is inverted on purpose so the previous speaker's side fades out. Example: left =
		// true fades out "Right".
		string side = left ? "Right" : "Left";

        Utils.LeanFadeTo(transform.FindChild("fieldFor" + side).gameObject, 0, BLEND_TIME, true, true, LeanTweenType.linear);
        Utils.LeanFadeTo(transform.FindChild("character" + side).gameObject, 0, BLEND_TIME, true, true, LeanTweenType.linear);

		SetDialogueFields(left, character, name, text);
	}

    public IEnumerator HideDialogueWindow()
    {
        // Input is disabled first, so clicks during the fade can't start ShowNextDialogue again.
        m_skipButton.GetComponent<PolygonCollider2D>().enabled = false;
        m_canClick = false;

        Utils.LeanFadeTo(transform.FindChild("fieldForLeft").gameObject, 0, BLEND_TIME, true, true, LeanTweenType.linear);
        Utils.LeanFadeTo(transform.FindChild("fieldForRight").gameObject, 0, BLEND_TIME, true, true, LeanTweenType.linear);
        Utils.LeanFadeTo(transform.FindChild("characterLeft").gameObject, 0, BLEND_TIME, true, true, LeanTweenType.linear);
        Utils.LeanFadeTo(transform.FindChild("characterRight").gameObject, 0, BLEND_TIME, true, true, LeanTweenType.linear);


        if (m_currentEvent == "a06Hangar")
        {
            if (GameObject.Find("a06Hangar") != null)
                GameObject.Find("a06Hangar").GetComponent<A06Hangar>().StartHidingHangar();
        }

        // Matched with Contains, so any id containing "a06ready" sets up the escape, which runs
        // only once.
        if (m_dialogueId.Contains("a06ready"))
        {
            SetUpa06FinalEscape();
        }

        LeanTween.move(m_dialogueUp, new Vector3(0, 450, 0), MATTE_HIDE_TIME).setUseEstimatedTime(true);
        LeanTween.move(m_dialogueDown, new Vector3(0, -450, 0), MATTE_HIDE_TIME).setUseEstimatedTime(true);
        Utils.SetOpacity(m_skipButton, 0.0f);

        // Restores the pinch component to the state saved in ShowDialogueWindow.
        if (m_CameraPinch != null)
        {
            m_CameraPinch.enabled = m_CameraPinchEnabled;
        }

        // After the real-time wait for the matte slide-out, OnHiddenDialogueWindow deactivates
        // everything.
        yield return StartCoroutine(WaitForRealSeconds(MATTE_HIDE_TIME));
        OnHiddenDialogueWindow();
    }

	public void PerformSpecialEvent()
	{
		float timeToLoad = 0.0f;

		// a06ShowHangar and a06CloseHangar advance after the duration returned by A06Hangar. A
		// click in that gap cancels the Invoke in OnSortedMouseUp and advances at once.
		// a06SetUpEnd and a06MapGone advance immediately.
		switch (m_prevSpecialEvent)
		{
			case "a06ShowHangar":
                m_currentEvent = "a06Hangar";
                timeToLoad = GameObject.Find("a06Hangar").GetComponent<A06Hangar>().StartShowingHangar();
                Invoke("ShowDialogueAfterHangar", timeToLoad);
				break;
            case "a06SetUpEnd":
                SetUpa06FinalEscape();
                ShowDialogueAfterHangar();
                break;
            case "a06MapGone":
                GameObject.Find("a06Hangar").GetComponent<A06Hangar>().HideMap();
                ShowDialogueAfterHangar();
                break;
			case "a06CloseHangar":
				timeToLoad = GameObject.Find("a06Hangar").GetComponent<A06Hangar>().StartHidingHangar();
                Invoke("ShowDialogueAfterHangar", timeToLoad);
				break;
            case "e09diamond":
                FrameAssist fa = GameObject.Find("e09Cabinet").GetComponent<FrameAssist>();
                ParticleSystem boom = GameObject.Instantiate(BoomFlower).GetComponent<ParticleSystem>();
                boom.transform.position = fa.transform.position;
                // The cabinet frame switches 0.5 s after the burst starts.
                Invoke("HideDiamond", 0.5f);
                break;
            case "e09FlowersGrow":
                StartCoroutine(FixAllPlants());
                break;
		}
    }
    public void HideDiamond()
    {
        FrameAssist fa = GameObject.Find("e09Cabinet").GetComponent<FrameAssist>();
        // Frame 1 marks the diamond as hidden, and KillDiamond treats frame 0 as still visible.
        fa.Frame = 1;
    }

    public void ShowDialogueAfterHangar()
    {
        // Advances by starting ShowNextDialogue as a coroutine. This method exists so Invoke can
        // target it, and the non-hangar a06 events use it too.
        StartCoroutine(ShowNextDialogue());
    }
	public void PostPerformSpecialEvent()
	{
		switch (m_prevSpecialEvent)
		{
			default:
				break;
		}
	}

	public void OnHiddenDialogueWindow()
	{
        // Releases the collision suppression that PlayDialogue set.
        ObjectBase.IgnoreCollisionsOnObjects = false;

        if (m_SpriteToUnload != null)
        {
            Resources.UnloadAsset(m_SpriteToUnload.texture);
            m_SpriteToUnload = null;
        }

        if (m_CurrentSprite != null)
        {
            Resources.UnloadAsset(m_CurrentSprite.texture);
            m_CurrentSprite = null;
        }

        m_clickDetector.enabled = false;
		m_fieldForLeft.SetActive(false);
		m_fieldForRight.SetActive(false);
        m_skipButton.SetActive(false);

        m_characterLeft.SetActive(false);
        m_characterRight.SetActive(false);

        m_IsDialogueActive = false;

        // "intro" is checked before "outro". An intro id opens the briefing, an outro id finishes
        // the level, and every other id goes to OnSpecialDialogueEnd.
        if (m_dialogueId.Contains("intro"))
        {
            IngameMenu.Instance.showBriefingMenu(true);
        }
        else if (m_dialogueId.Contains("outro"))
        {
            GameWorld.Instance.OnLevelFinishedAfterDialoguePart();
        }
        else
        {
            OnSpecialDialogueEnd();
        }
    }

    public void SetUpa06FinalEscape()
    {
        // Returns at once after the first call, so van and workers are configured only once.
        if (a06EscapeSetUp)
            return;

        GameObject van_obj = GameObject.Find("Van").gameObject;
        Van van = van_obj.GetComponent<Van>();

        van_obj.SetActive(false);
        van.setExactLevel(2, false);

        GameObject worker1_obj = GameObject.Find("worker1").gameObject;
        GameObject worker2_obj = GameObject.Find("worker2").gameObject;

        Worker worker1 = worker1_obj.GetComponent<Worker>();
        Worker worker2 = worker2_obj.GetComponent<Worker>();

        worker1.ChangeVisibility(true);
        worker2.ChangeVisibility(true);

        // Both workers are attached to the van's field and placed at fixed world positions.
        worker1.ParentField = van.ParentField;
        worker2.ParentField = van.ParentField;


        worker1_obj.transform.position = new Vector3(-50, 141, 0);
        worker2_obj.transform.position = new Vector3(-100, 129, 0);

        worker1.setIdle();
        worker2.setIdle();

        a06EscapeSetUp = true;
    }

    public IEnumerator FixAllPlants()
    {
        // Three iterations over four plant types put a grow burst on each of the 12 plants.
        // FixAllPlantsInt then restores their frames 0.5 s later.
        for (int i = 1; i < 4; i++)
        {
            Plant plant = GameObject.Find("WoodEPlant" + i).GetComponent<Plant>();
            ParticleSystem boomFlower = GameObject.Instantiate(BoomFlowerGrow).GetComponent<ParticleSystem>();
            boomFlower.transform.position = plant.transform.position;

            plant = GameObject.Find("RockEPlant" + i).GetComponent<Plant>();
            boomFlower = GameObject.Instantiate(BoomFlowerGrow).GetComponent<ParticleSystem>();
            boomFlower.transform.position = plant.transform.position;

            plant = GameObject.Find("SpecialEPlant" + i).GetComponent<Plant>();
            boomFlower = GameObject.Instantiate(BoomFlowerGrow).GetComponent<ParticleSystem>();
            boomFlower.transform.position = plant.transform.position;

            plant = GameObject.Find("PotEPlant" + i).GetComponent<Plant>();
            boomFlower = GameObject.Instantiate(BoomFlowerGrow).GetComponent<ParticleSystem>();
            boomFlower.transform.position = plant.transform.position;
        }

        Invoke("FixAllPlantsInt", 0.5f);

        yield return null;
    }

    /// <summary>
    /// Visits plants in the same order KillAllPlants recorded them, so seq 0..11 maps each plant to
    /// its own frame. The list must already hold 12 entries.
    /// </summary>
    private void FixAllPlantsInt()
    {
        int seq = 0;
        for (int i = 1; i < 4; i++)
        {
            Plant plant = GameObject.Find("WoodEPlant" + i).GetComponent<Plant>();
            plant.SetFrame(m_PlantsList[seq]);
            seq++;

            plant = GameObject.Find("RockEPlant" + i).GetComponent<Plant>();
            plant.SetFrame(m_PlantsList[seq]);
            seq++;

            plant = GameObject.Find("SpecialEPlant" + i).GetComponent<Plant>();
            plant.SetFrame(m_PlantsList[seq]);
            seq++;

            plant = GameObject.Find("PotEPlant" + i).GetComponent<Plant>();
            plant.SetFrame(m_PlantsList[seq]);
            seq++;
        }
    }

    public IEnumerator KillAllPlants()
    {
        // The bonus result is read before any plant is reset.
        IngameMenu.Instance.SummaryMenu.E09HackBDG = BonusDesignGoals.CurrentResult() == BonusResult.Complete;
        m_PlantsList = new List<int>();
        for (int i = 1; i < 4; i++)
        {
            Plant plant = GameObject.Find("WoodEPlant" + i).GetComponent<Plant>();
            ParticleSystem boomFlower = GameObject.Instantiate(BoomFlower).GetComponent<ParticleSystem>();
            boomFlower.transform.position = plant.transform.position;

            plant = GameObject.Find("RockEPlant" + i).GetComponent<Plant>();
            boomFlower = GameObject.Instantiate(BoomFlower).GetComponent<ParticleSystem>();
            boomFlower.transform.position = plant.transform.position;

            plant = GameObject.Find("SpecialEPlant" + i).GetComponent<Plant>();
            boomFlower = GameObject.Instantiate(BoomFlower).GetComponent<ParticleSystem>();
            boomFlower.transform.position = plant.transform.position;

            plant = GameObject.Find("PotEPlant" + i).GetComponent<Plant>();
            boomFlower = GameObject.Instantiate(BoomFlower).GetComponent<ParticleSystem>();
            boomFlower.transform.position = plant.transform.position;
        }

        // Uses scaled-time WaitForSeconds, unlike the dialogue's real-time waits. Afterwards each
        // frame is saved and set to 0. Example: WoodEPlant1 at frame 3 gives list[0] = 3, then
        // frame 0.
        yield return new WaitForSeconds(0.5f);

        for (int i = 1; i < 4; i++)
        {
            Plant plant = GameObject.Find("WoodEPlant" + i).GetComponent<Plant>();
            m_PlantsList.Add(plant.FrameAssist.Frame);
            plant.SetFrame(0);

            plant = GameObject.Find("RockEPlant" + i).GetComponent<Plant>();
            m_PlantsList.Add(plant.FrameAssist.Frame);
            plant.SetFrame(0);

            plant = GameObject.Find("SpecialEPlant" + i).GetComponent<Plant>();
            m_PlantsList.Add(plant.FrameAssist.Frame);
            plant.SetFrame(0);

            plant = GameObject.Find("PotEPlant" + i).GetComponent<Plant>();
            m_PlantsList.Add(plant.FrameAssist.Frame);
            plant.SetFrame(0);
            
        }
    }

    public IEnumerator KillDiamond()
    {
        FrameAssist fa = GameObject.Find("e09Cabinet").GetComponent<FrameAssist>();
        // The burst and hiding run only when the dialogue was skipped and the cabinet still shows
        // frame 0. The level finishes in every case.
        if (m_skipped && fa.Frame == 0)
        {
            ParticleSystem boom = GameObject.Instantiate(BoomFlower).GetComponent<ParticleSystem>();
            boom.transform.position = fa.transform.position;
            yield return new WaitForSeconds(0.5f);
            fa.Frame = 1;
        }
        GameWorld.Instance.OnLevelFinishedAfterDialoguePart();
    }

	public void PlayNextDialogue()
	{
		Utils.SetOpacity(m_skipButton, 0.0f);
		Utils.SetOpacity(m_fieldForLeft, 0.0f);
		Utils.SetOpacity(m_fieldForRight, 0.0f);
		
		m_skipButton.SetActive(true);
		m_fieldForLeft.SetActive(true);
		m_fieldForRight.SetActive(true);
        m_characterLeft.SetActive(true);
        m_characterRight.SetActive(true);

        m_skipped = false;
		m_currentDialogueId = 0;

		StartCoroutine(ShowDialogueWindow());
   	}

	public void OnSpecialDialogueEnd()
	{
		switch (m_dialogueId)
		{
            // A skipped a05results finishes the level immediately. A completed one runs the plant
            // wipe instead.
            case "a05results":
                if (m_skipped)
                    GameWorld.Instance.OnLevelFinishedAfterDialoguePart();
                else
                    StartCoroutine(KillAllPlants());
				break;
            case "a06ready":
                // For a06ready, time stops and the level is not finished. Both workers head to
                // field1 while the guards chase the player.
                GameWorld.Instance.SetLevelFinished = false;
                GameWorld.Instance.StopTime = true;

                Worker worker1 = GameObject.Find("worker1").GetComponent<Worker>();
                Worker worker2 = GameObject.Find("worker2").GetComponent<Worker>();
                Field field = GameObject.Find("field1").GetComponent<Field>();

                worker1.Goto(field);
                worker2.Goto(field);

                GameObject.Find("SecurityGuardsManager").GetComponent<A06SecurityGuards>().ChaseAfterPlayer();

                
                break;
			case "b06sundial":
                Debug.Log("play");
				GameWorld.Instance.Play();
				break;
            case "e09begin":
                e09done = true;
                IngameMenu.Instance.OnHiddenBriefingMenu();
                break;
            case "e09finale":
                if (e09IsDiamondHidden)
                {
                    GameWorld.Instance.OnLevelFinishedAfterDialoguePart();
                }
                else
                {
                    StartCoroutine(KillDiamond());
                }
                break;
            // kidsone and kidstwo act only in the "villaMenu" scene. Elsewhere they do nothing.
            case "kidsone":
                if (Application.loadedLevelName == "villaMenu")
                {
                    VillaGui villaGui = GameObject.Find("villaGui").GetComponent<VillaGui>();
                    villaGui.showGui(true);
                    villaGui.ShowVillaTutFirstTime();
                }
                break;
            case "kidstwo":
                if (Application.loadedLevelName == "villaMenu")
                {
                    VillaGui villaGui = GameObject.Find("villaGui").GetComponent<VillaGui>();
                    villaGui.SpecialCribShow();
                    villaGui.showGui(true);
                }
                break;
		}
    }

    /// <summary>
    /// Polls Time.realtimeSinceStartup each frame, so it ignores timeScale. A time of 0 finishes
    /// without yielding.
    /// </summary>
    private IEnumerator WaitForRealSeconds(float time)
    {
        float start = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup < start + time)
        {
            yield return null;
        }
    }

    public void OnSortedMouseUp()
    {
        // Ignores clicks before the first line, after hiding starts, and during a same-side fade.
        if (!m_canClick || m_fadeSameSideSkipped)
            return;
        // Aborts every coroutine on this component, including a running "_Wait" pause, before
        // advancing.
        StopAllCoroutines();
        /* Checking if FixAllPlantsInt is invoking, so we don't cancel it. We want our function to happen,
        because otherwise if you skip the dialogue with flowers check, the flowers just turn itself on. */
        bool wasFixingPlants = false;
        if (IsInvoking("FixAllPlantsInt"))
            wasFixingPlants = true;
        // This also cancels a pending ShowDialogueAfterHangar or HideDiamond. Only the plant
        // restore is rescheduled, after 0.25 s.
        CancelInvoke();
        if (wasFixingPlants)
            Invoke("FixAllPlantsInt", 0.25f);
        StartCoroutine(ShowNextDialogue());
    }

    public void SkipAction()
    {
        // Same effect as the skip button's click handler set in Awake.
        m_skipped = true;
        StartCoroutine(HideDialogueWindow());
    }

}
