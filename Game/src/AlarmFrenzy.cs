/*
 * Drives one alarm pulse: StartPulse plays the alarm sound once, fades the lights in, sets the
 * frame helper to frame 1 and schedules StopParticles, which fades the lights out and returns to
 * frame 0. A repeating sound helper is set up in Start with a fixed 1.9-second interval and left
 * disabled, and FixedUpdate ticks it every physics step.
 */
using UnityEngine;

public class AlarmFrenzy : MonoBehaviour 
{
    [SerializeField] private ParticleSystem m_FasterParticles;
    [SerializeField] private ParticleSystem m_FastParticles;
    [SerializeField] private ParticleSystem m_NormalParticles;
    [SerializeField] private string m_AlarmSound;
    [SerializeField] private AlarmLight m_Light;
    private FrameAssist m_Assist;
    private RepeatedSFX _sfx = new RepeatedSFX();

    public static float TIME_TO_START_BEFORE_WAVE = 10f;
    public static float TIME_TO_FAST_BEFORE_WAVE = 8f;
    public static float TIME_TO_FASTER_BEFORE_WAVE = 4f;

    void Awake()
    {
        m_Assist = GetComponent<FrameAssist>();
    }

    void Start ()
    {
        _sfx.SFX = m_AlarmSound;
        _sfx.Interval = new Vector2(1.9f, 1.9f);
        _sfx.Enabled = false;
        _sfx.CheckAudioPlaying = false;
    }

    void FixedUpdate()
    {
        _sfx.Update(transform);
    }

    public void StartPulse()
    {
        Singleton<AudioManager>.Instance.PlayFX(m_AlarmSound, 0.2f);
        m_Light.StartLights();
        // The delay is read when StartPulse runs, so with the default 10-second start time the
        // lights stay on for 13 seconds.
        Invoke ("StopParticles", AlarmFrenzy.TIME_TO_START_BEFORE_WAVE + 3f);
        m_Assist.Frame = 1;
    }

    public void StartFastPulse()
    {
        
    }

    public void StartFasterPulse()
    {

    }

    public void StopParticles()
    {
        m_Light.StopLights();
        m_Assist.Frame = 0;
    }
}
