/*
 * Plays a scripted cutscene in its own scene. PlayCutscene stores the cutscene name in static
 * state and loads the scene, and Awake then finds the child objects, sizes the letterbox bars,
 * loads sprites with localized overrides and begins playback. Actions come one at a time from
 * CutsceneManager by an increasing index. ParseAction applies each action, and
 * RunNextCutsceneAction chains to the next one, either at once or through Invoke after its delay.
 * A click fast-forwards by raising Time.timeScale until a text-changing action is reached, while
 * Escape or the skip button jumps straight to the EndScene action, which picks the next scene.
 */
using UnityEngine;
using System.IO;
using System.Linq;
using TMPro;

public class CutsceneMenu : MonoBehaviour
{
  private static float CUTSCENE_CAPTION_BLEND_TIME = 0.5f;
  /// <summary>
  /// Time scale used while fast-forwarding. A value of 0 or less would instead make
  /// SkipToNextDialog step actions directly, with no speed-up.
  /// </summary>
  private static float CUTSCENE_SKIP_TIMESCALE = 50f;

  /// <summary>
  /// Amount subtracted from the skip button's default horizontal offset in LandscapeLeft by
  /// LumiaGUICorrection.
  /// </summary>
  public float m_LumiaOffset;
  private Vector2 m_SkipButtonDefaultRspOffset;
  private ScreenOrientation m_LastScreenOrientation;

  /// <summary>
  /// Static so it survives the scene load started by PlayCutscene. If it is empty, Awake falls back
  /// to "CutIntro".
  /// </summary>
  public static string s_CurrentCutscene = string.Empty;
  private static bool s_PlayedFromMenu = false;

  /// <summary>
  /// Sprites for the current cutscene, with localized versions swapped in by name. OnDestroy
  /// unloads them.
  /// </summary>
  private Sprite[] m_Resources;

  private GameObject m_CutsceneDown;
  private GameObject m_CutsceneUp;
  private TextMeshPro m_CutsceneBigText;
  private TextMeshPro m_CutsceneLabel;
  private TextMeshPro m_CutsceneCaption;
  private GameObject m_CutsceneCurtain;
  private GameObject m_CutsceneSkipButton;

  private float m_CutsceneCaptionWidth;

  private Camera m_Camera;

  private float m_CutsceneTime;
  /// <summary>
  /// Index of the last action fetched. BeginCutscene resets it to 0, and each run increments it
  /// before fetching, so the first action is 1.
  /// </summary>
  private int m_CurrentAction;
  /// <summary>
  /// Target of the setsize, setpos, setblend, setimage, blendto, moveto, moveby and sizeto actions.
  /// It is chosen by setactive.
  /// </summary>
  private GameObject m_ActiveObject;
  /// <summary>
  /// Once set, clicks no longer fast-forward.
  /// </summary>
  private bool m_SkipCutscene;
  /// <summary>
  /// True while fast-forwarding. It is cleared when an action that changed text has run.
  /// </summary>
  private bool m_SkipToNextDialog;
  private bool m_TextChanged;
  /// <summary>
  /// -1 means no time scale is saved. Any other value is the scale to restore when fast-forwarding
  /// ends or the scene ends.
  /// </summary>
  private float m_PrevTimeScale = -1f;

  public static void PlayCutscene(string name, bool playedFromMenu = false)
  {
    // Awake reads both statics, so they must be set before the scene load.
    s_CurrentCutscene = name;
    s_PlayedFromMenu = playedFromMenu;
    LoadingMenu.LoadScene("cutsceneMenu");
  }

  private string Caption
  {
    set
    {
      if (m_CutsceneCaption == null || m_Camera == null)
        return;

      // Caption width is the camera's visible world width minus 100. For example, orthographicSize
      // 384 and aspect 1.5 give 1152 - 100 = 1052. It is reapplied only when that value changes.
      if (m_CutsceneCaptionWidth != (m_Camera.orthographicSize * m_Camera.aspect * 2f - 100f))
      {
        m_CutsceneCaptionWidth = m_Camera.orthographicSize * m_Camera.aspect * 2f - 100f;
        m_CutsceneCaption.textContainer.width = m_CutsceneCaptionWidth;
      }

      m_CutsceneCaption.GetComponent<TextMeshPro>().text = value;
    }
  }

  private string BigText
  {
    set
    {
      if (m_CutsceneBigText == null || m_Camera == null) return;

      // Big text and label are fitted to 90% of the visible world width.
      Utils.SetTextCustom(m_CutsceneBigText.GetComponent<TextMeshPro>(), value, m_Camera.orthographicSize * m_Camera.aspect * 2f * 0.9f);
    }
  }

  private string LabelText
  {
    set
    {
      if (m_CutsceneLabel == null || m_Camera == null) return;

      Utils.SetTextCustom(m_CutsceneLabel, value, m_Camera.orthographicSize * m_Camera.aspect * 2f * 0.9f);
    }
  }

  private GameObject[] Objects
  {
    // Queried fresh on every access, so it returns the active objects in the scene at that moment.
    get { return FindObjectsOfType<GameObject>(); }
  }

  //-----------------------------------------------------------------------------

  private void Awake()
  {
    m_Camera = Camera.main;

    foreach (Transform c in transform)
    {
      switch (c.name)
      {
        case "cutsceneDown":
          m_CutsceneDown = c.gameObject;
          break;

        case "cutsceneUp":
          m_CutsceneUp = c.gameObject;
          break;

        case "cutsceneBigText":
          m_CutsceneBigText = c.gameObject.GetComponent<TextMeshPro>();
          break;

        case "cutsceneCaption":
          m_CutsceneCaption = c.gameObject.GetComponent<TextMeshPro>();
          break;

        case "cutsceneCurtain":
          m_CutsceneCurtain = c.gameObject;
          break;

        case "cutsceneSkipButton":
          m_CutsceneSkipButton = c.gameObject;
          m_CutsceneSkipButton.GetComponentInChildren<TextMeshPro>().text = LangManager.Instance.GetText("cutsceneSkipButton");
          m_SkipButtonDefaultRspOffset = m_CutsceneSkipButton.transform.gameObject.GetComponent<GuiResponsive>().Offset;
          break;

        case "cutsceneLabel":
          m_CutsceneLabel = c.gameObject.GetComponent<TextMeshPro>();
          break;
      }
    }

    // Bar widths use the GUI camera if one is tagged, otherwise the main camera. orthoWidth is 2 ×
    // orthographicSize × Screen.width / Screen.height.
    GameObject GuiCamera = GameObject.FindWithTag("GuiCamera");
    Camera cam = null;

    if (GuiCamera != null)
    {
      cam = GuiCamera.GetComponent<Camera>();
    }
    else
    {
      cam = Camera.main;
    }

    float orthoHeight = cam.orthographicSize * 2;
    float orthoWidth = orthoHeight * Screen.width / Screen.height;

    m_CutsceneCaptionWidth = m_Camera.orthographicSize * m_Camera.aspect * 2f - 100f;
    m_CutsceneCaption.textContainer.width = m_CutsceneCaptionWidth;

    // Bars are stretched to twice the visible width plus 2000 so they overhang both edges. For
    // example, orthographicSize 384 on a 16:9 screen gives a width of about 1365.3 and an x scale
    // of about 4730.7.
    m_CutsceneUp.transform.localScale = new Vector3(orthoWidth * 2f + 2000f, m_CutsceneUp.transform.localScale.y, m_CutsceneUp.transform.localScale.z);
    m_CutsceneDown.transform.localScale = new Vector3(orthoWidth * 2f + 2000f, m_CutsceneDown.transform.localScale.y, m_CutsceneDown.transform.localScale.z);
    m_CutsceneCurtain.transform.localScale = new Vector3(orthoWidth * 2f + 2000f, m_CutsceneCurtain.transform.localScale.y, m_CutsceneCurtain.transform.localScale.z);

    m_CutsceneSkipButton.GetComponent<GuiBehavior>().OnMouseClick = (gui) => { SkipCutscene(); };

    if (string.IsNullOrEmpty(s_CurrentCutscene))
      s_CurrentCutscene = "CutIntro";

    m_Resources = Resources.LoadAll<Sprite>("game/assets/cutscenes/" + s_CurrentCutscene);

    // Localized sprites replace defaults with the same name. Localized sprites that have no
    // default counterpart (idx -1) are ignored.
    Sprite[] localizedResources = Resources.LoadAll<Sprite>(string.Format("{0}/assets/cutscenes/{1}", LangManager.Instance.LocalFolder, s_CurrentCutscene));
    foreach (Sprite sprite in localizedResources)
    {
      int idx = System.Array.FindIndex(m_Resources, x => x.name == sprite.name);

      if (idx == -1)
        continue;

      m_Resources[idx] = sprite;
    }

    // Music and ambient from the previous scene are cleared. The cutscene sets its own music
    // through setmusic.
    AudioManager.Instance.ClearMusic();
    AudioManager.Instance.ClearAmbient();

    // Keeps the screen on during playback. The endscene action restores the system setting.
    Screen.sleepTimeout = SleepTimeout.NeverSleep;
    LangManager.Instance.SetLocalizedTMProFonts();
    // Runs last so every reference found above is ready before the first action.
    BeginCutscene();
  }

  private void OnDestroy()
  {
    // Restores the saved time scale if the scene is left while fast-forwarding.
    if (m_PrevTimeScale != -1f)
    {
      Time.timeScale = m_PrevTimeScale;
      m_PrevTimeScale = -1f;
    }

    if (m_Resources != null)
    {
      foreach (Sprite sprite in m_Resources)
      {
        Resources.UnloadAsset(sprite);
      }
    }
  }

  private void Update()
  {
    // A left-button release fast-forwards. Escape closes the EvneNor UI if it is open and
    // otherwise skips the whole cutscene.
    if (Input.GetMouseButtonUp(0))
    {
      SkipToNextDialog();
    }

    if (Input.GetKeyUp(KeyCode.Escape))
    {
      if (EvneNorManager.Instance.IsActiveUI)
      {
        Camera.main.GetComponent<EvneNorCameraHelper>().Close();
      }
      else
      {
        SkipCutscene();
      }
    }
  }

  public void LumiaGUICorrection()
  {
    // LandscapeLeft shifts the skip button by m_LumiaOffset, and LandscapeRight restores the
    // default offset. Other orientations leave the offset as it is.
    if (Screen.orientation == ScreenOrientation.LandscapeLeft)
    {
      m_CutsceneSkipButton.GetComponent<GuiResponsive>().Offset
       = new Vector2(m_SkipButtonDefaultRspOffset.x -
                                       m_LumiaOffset,
                      m_SkipButtonDefaultRspOffset.y);
    }
    else if (Screen.orientation == ScreenOrientation.LandscapeRight)
    {
      m_CutsceneSkipButton.GetComponent<GuiResponsive>().Offset
       = new Vector2(m_SkipButtonDefaultRspOffset.x,
                                       m_SkipButtonDefaultRspOffset.y);
    }

  }


  private void BeginCutscene()
  {
    m_CurrentAction = 0;
    Caption = string.Empty;
    // Until a setactive action runs, the target is just the first object found.
    m_ActiveObject = Objects[0];
    RunNextCutsceneAction();
  }

  private void RunNextCutsceneAction()
  {
    m_CurrentAction++;

    CutsceneManager.CutsceneData data = CutsceneManager.Instance.GetData(s_CurrentCutscene, m_CurrentAction);

    // A false result means endscene or an unknown action, and the chain stops here.
    if (!ParseAction(data.Action, data.Params, data.Delay))
      return;

    // While fast-forwarding, big text and label are hidden instantly so they do not flash by at
    // high speed.
    if (m_SkipToNextDialog)
    {
      Utils.SetOpacity(m_CutsceneBigText.gameObject, 0f, true);
      Utils.SetOpacity(m_CutsceneLabel.gameObject, 0f, true);
    }
    // Fast-forward ends once a text-changing action has been applied, restoring the saved time
    // scale.
    if (m_SkipToNextDialog && m_TextChanged)
    {
      if (CUTSCENE_SKIP_TIMESCALE > 0f && m_PrevTimeScale != -1f)
      {
        Time.timeScale = m_PrevTimeScale;
        m_PrevTimeScale = -1;
      }
      m_SkipToNextDialog = false;
      m_TextChanged = false;
      
    }

    if (data.Delay > 0)
    {
      m_CutsceneTime += data.Delay;
    }

    // A delay of 0 or less runs the next action recursively in the same frame. Invoke uses scaled
    // time, so at time scale 50 a 2-second delay passes in 0.04 real seconds.
    if (data.Delay <= 0f || (m_SkipToNextDialog && CUTSCENE_SKIP_TIMESCALE <= 0f))
    {
      RunNextCutsceneAction();
    }
    else
    {
      Invoke("RunNextCutsceneAction", data.Delay);
    }

  }

  private bool ParseAction(string action, string param, float delay)
  {
    LangManager lng = LangManager.Instance;
    // Actions are matched case-insensitively after trimming. Numeric parameters are
    // space-separated.
    switch (action.Trim().ToLower())
    {
      case "setactive":
        m_ActiveObject = GetObject("cutsceneObj" + param);
        break;

      case "setcaption":
        Caption = lng.GetTextWithNewLines(param);
        // The caption is hidden first so it fades from 0 to 1 over the blend time.
        Utils.Hide(m_CutsceneCaption);
        TMProFadeTo(m_CutsceneCaption, 1f, CUTSCENE_CAPTION_BLEND_TIME);
        m_TextChanged = true;
        break;

      case "clearcaption":
        TMProFadeTo(m_CutsceneCaption, 0f, CUTSCENE_CAPTION_BLEND_TIME);
        break;

      case "setfont":
        TextMeshPro tmPro = m_CutsceneCaption.GetComponent<TextMeshPro>();
        Utils.LocalizeTMProFont(tmPro);
        break;

      case "setsize":
        Vector2 size = Utils.ToVector2(param);
        SpriteRenderer sr = m_ActiveObject.GetComponent<SpriteRenderer>();
        // Param is the target size in world units, divided by the sprite's bounds to get a scale.
        // For example, bounds 200×100 and "400 100" give a scale of (2,1,1).
        ScaleTo(m_ActiveObject, new Vector3(size.x / sr.sprite.bounds.size.x, size.y / sr.sprite.bounds.size.y, 1f), 0f);
        break;

      case "setpos":
        string[] vars = param.Split(' ');
        // Y is negated, so scripts measure downward: "100 50" gives (100,-50,0).
        MoveTo(m_ActiveObject, new Vector3(Utils.ToFloat(vars[0]), -Utils.ToFloat(vars[1]), 0), 0f);
        break;

      case "setblend":
        FadeTo(m_ActiveObject, Utils.ToFloat(param), 0f);
        break;

      case "setimage":
        m_ActiveObject.GetComponent<SpriteRenderer>().sprite = GetSprite(param);
        break;

      case "blendto":
        string[] parameters = param.Split(' ');
        FadeTo(m_ActiveObject, Utils.ToFloat(parameters[0]), Utils.ToFloat(parameters[1]));
        break;

      case "crossfade":
        // "a b t" fades object a to 0 and object b to 1 over t seconds.
        string[] parms = param.Split(' ');
        GameObject toObj = GetObject("cutsceneObj" + parms[0]);
        GameObject fromObj = GetObject("cutsceneObj" + parms[1]);
        FadeTo(toObj, 0f, Utils.ToFloat(parms[2]));
        FadeTo(fromObj, 1, Utils.ToFloat(parms[2]));
        break;

      case "moveto":
        string[] parameter = param.Split(' ');
        MoveTo(m_ActiveObject, new Vector3(Utils.ToFloat(parameter[0]), -Utils.ToFloat(parameter[1]), 0), Utils.ToFloat(parameter[2]));
        break;

      case "moveby":
        string[] paras = param.Split(' ');
        Vector2 pos = m_ActiveObject.transform.position;
        // Adds x and subtracts y from the current world position, keeping the downward-y
        // convention.
        MoveTo(m_ActiveObject, new Vector3(pos.x + Utils.ToFloat(paras[0]), pos.y - Utils.ToFloat(paras[1]), 0), Utils.ToFloat(paras[2]));
        break;

      case "sizeto":
        string[] paramae = param.Split(' ');
        // The first value is used for both x and y scale, with z set to 0. The second value is the
        // duration.
        ScaleTo(m_ActiveObject, new Vector3(Utils.ToFloat(paramae[0]), Utils.ToFloat(paramae[0]), 0), Utils.ToFloat(paramae[1]));
        break;

      case "endscene":
        // Restores the time scale, stops voice-over and returns screen sleep to the system setting
        // before leaving.
        if (m_PrevTimeScale != -1f)
        {
          Time.timeScale = m_PrevTimeScale;
          m_PrevTimeScale = -1f;
        }

        AudioManager.Instance.ClearVO(0f);
        Screen.sleepTimeout = SleepTimeout.SystemSetting;

        // When b04 is complete and the full game is not purchased, the selection menu is loaded if
        // the cutscene was played from the menu. The checks below still run afterwards.
        if (SaveManager.Instance.ProfileData.GetLevelData("b04").LevelCompleted && !EvneNorManager.Instance.IsFullgamePurchased)
        {
          Paywall.QuitAfterClick = false;

          if (s_PlayedFromMenu)
          {

            // Cutscene names containing "CE" return to the CE selection menu.
            if (s_CurrentCutscene.Contains("CE"))
            {
              LoadingMenu.LoadScene("cutsceneSelectionMenuCE");
            }
            else
            {
              LoadingMenu.LoadScene("cutsceneSelectionMenu");
            }
          }
        }
        

        // Param is a scene path, and only its file name is compared.
        if (SaveManager.Instance.ProfileData.GetLevelData("e10").LevelCompleted && Path.GetFileName(param) == "villaMenu")
        {
          if (BuildConfig.ENABLE_EVNENOR)
          {


            // With EvneNor enabled, no scene is loaded here. The visuals and skip button are
            // hidden and the loading splash is shown instead.
            EvneNorManager.Instance.ShowMoreGamesAfterLastLevel();

            FadeTo(m_ActiveObject, 0f, 0f);
            m_CutsceneSkipButton.SetActive(false);
            TMProFadeTo(m_CutsceneBigText, 0f, 0f);
            TMProFadeTo(m_CutsceneCaption, 0f, 0f);

            PreLoadingSplashManager.Instance.ShowLoadingSplash();

          }
          else
          
            LoadingMenu.LoadScene("villaMenu");
        }
        else if (s_PlayedFromMenu)
        {

            if (s_CurrentCutscene.Contains("CE"))
            {
                LoadingMenu.LoadScene("cutsceneSelectionMenuCE");
            }
            else
            {
                LoadingMenu.LoadScene("cutsceneSelectionMenu");
            }
       }
        else
        {
          // Menu names from the script are mapped to the actual scene names. Any other name is
          // loaded as given.
          string scene = Path.GetFileName(param);
          if (scene == "CElevelMenu")
          {
            LoadingMenu.LoadScene("CEMenu");
          }
          else if (scene == "levelMenu")
          {
            LoadingMenu.LoadScene("levelMenuWorldView");
          }
          else
          {
            LoadingMenu.LoadScene(scene);
          }

        }
        // Returning false ends the action chain.
        return false;

      case "setbigtext":
        BigText = lng.GetTextWithNewLines(param);
        m_TextChanged = true;
        break;

      case "setlabeltext":
        LabelText = lng.GetTextWithNewLines(param);
        m_TextChanged = true;
        break;

      case "setbigtextblend":
        TMProFadeTo(m_CutsceneBigText, Utils.ToFloat(param), 0f);
        break;

      case "setlabelblend":
        TMProFadeTo(m_CutsceneLabel, Utils.ToFloat(param), 0f);
        break;

      case "setlabelcolor":
        m_CutsceneLabel.color = Utils.ToColor(param);
        break;

      case "setlabelpos":
        m_CutsceneLabel.transform.position = Utils.ToVector3(param);
        m_TextChanged = true;
        break;

      case "labelblendto":
        string[] parameterz = param.Split(' ');
        TMProFadeTo(m_CutsceneLabel, Utils.ToFloat(parameterz[0]), Utils.ToFloat(parameterz[1]));
        break;

      case "bigtextblendto":
        string[] parami = param.Split(' ');
        TMProFadeTo(m_CutsceneBigText, Utils.ToFloat(parami[0]), Utils.ToFloat(parami[1]));
        break;

      case "playsound":
        // Sound effects are not played while fast-forwarding. An optional second value is passed
        // to PlayFX as a float.
        if (!m_SkipToNextDialog)
        {
          string[] sndparams = param.Split(' ');
          if (sndparams.Length > 1)
            AudioManager.Instance.PlayFX(sndparams[0], Utils.ToFloat(sndparams[1]));
          else
            AudioManager.Instance.PlayFX(sndparams[0]);
        }
        break;

      case "setmusic":
        string[] muparams = param.Split(' ');

        // An optional second value is passed as the third argument, with 1f as the second.
        if (muparams.Length > 1)
          AudioManager.Instance.SetMusic(muparams[0], 1f, Utils.ToFloat(muparams[1]));
        else
          AudioManager.Instance.SetMusic(muparams[0]);
        break;

      case "playvo":
        string[] vo_params = param.Split(' ');
        // An optional second value is passed as the third argument, with 0.2f as the second.
        if (vo_params.Length > 1)
          AudioManager.Instance.SetVO(vo_params[0], 0.2f, Utils.ToFloat(vo_params[1]));
        else
          AudioManager.Instance.SetVO(vo_params[0]);
        break;

      default:
        // Unknown actions are logged and stop the cutscene, because the method returns false.
        Debug.LogError("CutsceneMenu::ParseAction unknown command: " + action);
        return false;

    }
    return true;
  }

  private void SkipCutscene()
  {
    m_SkipCutscene = true;

    CutsceneManager cmgr = CutsceneManager.Instance;

    // Cancels the pending action so it cannot run after the jump.
    if (IsInvoking("RunNextCutsceneAction"))
      CancelInvoke("RunNextCutsceneAction");

    string action = string.Empty;

    // Scans forward without applying any actions until one is named exactly "EndScene". This
    // comparison is case-sensitive, unlike the matching in ParseAction. The script must contain
    // such an entry after the current index for the loop to stop.
    while (action != "EndScene")
    {
      m_CurrentAction++;
      action = cmgr.GetData(s_CurrentCutscene, m_CurrentAction).Action;
    }

    CutsceneManager.CutsceneData data = cmgr.GetData(s_CurrentCutscene, m_CurrentAction);

    // Runs only the end action, so its scene change happens at once.
    ParseAction(data.Action, data.Params, data.Delay);
  }

  private void SkipToNextDialog()
  {
    // Clicks are ignored once the cutscene has been skipped.
    if (m_SkipCutscene)
      return;

    m_SkipToNextDialog = true;
    m_TextChanged = false;

    if (CUTSCENE_SKIP_TIMESCALE > 0f)
    {
      // Only the first click saves the scale, so repeated clicks do not overwrite it with 50.
      if (m_PrevTimeScale == -1f)
        m_PrevTimeScale = Time.timeScale;

      Time.timeScale = CUTSCENE_SKIP_TIMESCALE;
    }
    else
    {
      if (IsInvoking("RunNextCutsceneAction"))
        CancelInvoke("RunNextCutsceneAction");

      // With no speed-up, the pending action is cancelled and the next one runs immediately.
      RunNextCutsceneAction();
    }
  }

  private GameObject GetObject(string name)
  {
    // Returns null if no active object has that name.
    return Objects.FirstOrDefault(x => x.name == name);
  }

  private Sprite GetSprite(string name)
  {
    if (m_Resources == null)
      return null;

    // First throws InvalidOperationException if no loaded sprite has that name.
    return m_Resources.First(x => x.name == name);
  }

  private void TMProFadeTo(TextMeshPro tmpro, float alpha, float time)
  {
    // Cancels any running tween on the text so the new fade or snap is not overridden.
    if (LeanTween.isTweening(tmpro.gameObject))
      LeanTween.cancel(tmpro.gameObject);

    if (time > 0f)
    {
      // Uses LeanTween's estimated time, so caption fades are not sped up by the fast-forward time
      // scale.
      LeanTween.alpha(tmpro.gameObject, alpha, time).setUseEstimatedTime(true).setEase(LeanTweenType.linear);
    }
    else
    {
      Color col = tmpro.color;
      col.a = alpha;
      tmpro.color = col;
    }
  }

  private void FadeTo(GameObject gameObject, float alpha, float time)
  {
    // A positive time starts a tween without cancelling earlier ones. A time of 0 cancels all
    // tweens on the object and sets alpha directly; objects with no SpriteRenderer are left
    // unchanged.
    if (time > 0f)
    {
      LeanTween.alpha(gameObject, alpha, time);
    }
    else
    {
      LeanTween.cancel(gameObject);
      SpriteRenderer sr = gameObject.GetComponent<SpriteRenderer>();
      if (sr != null)
      {
        Color col = sr.color;
        col.a = alpha;
        sr.color = col;
      }
    }
  }

  private void ScaleTo(GameObject gameObject, Vector3 scale, float time)
  {
    // A time of 0 or less cancels the object's tweens and sets the scale at once.
    if (time > 0f)
    {
      LeanTween.scale(gameObject, scale, time);
    }
    else
    {
      LeanTween.cancel(gameObject);
      gameObject.transform.localScale = scale;
    }
  }

  private void MoveTo(GameObject gameObject, Vector3 position, float time)
  {
    // A time of 0 or less cancels the object's tweens and sets the world position at once.
    if (time > 0f)
    {
      LeanTween.move(gameObject, position, time);
    }
    else
    {
      LeanTween.cancel(gameObject);
      gameObject.transform.position = position;
    }
  }

}
