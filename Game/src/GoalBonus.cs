/*
 * Drives the bonus-goal label in the in-game GUI. Start fills in its localized text and font, then
 * subscribes to plant-action events, so each finished action re-reads the bonus result and swaps
 * the background sprite between neutral, good and bad. The completed and failed flags make the
 * sound and particle effect fire only on the transition into a state, while the sprite is
 * reapplied on every call. Start must run before Text has any effect, because the setter ignores
 * values while the GUI component is unset.
 */
using UnityEngine;

public class GoalBonus : MonoBehaviour
{
    public Font m_BonusMobileFont;

    public Sprite m_NeutralBackground;
    public Sprite m_GoodBackground;
    public Sprite m_BadBackground;

    private GuiBehavior  m_Beh;
    private GameObject   m_Background;

    private bool m_Completed;
    private bool m_Neutral;
    private bool m_Failed;
    private GuiBehavior  m_BackgroundImg;
    private GuiBehavior  m_FrameEndLeftImg;
    private GuiBehavior  m_FrameEndRightImg;
    private GuiBehavior  m_BackgourndRightImg;

    // Use this for initialization
    void Start()
    {
        m_Beh = gameObject.GetComponent<GuiBehavior> ();

        foreach(Transform child in transform)
        {
            switch (child.name)
            {
            case "background":
                m_Background = child.gameObject;
                break;
            }
        }

        // On the non-mobile path the label shows the current level's bonus goal text and the
        // collider is switched off. The QA test scene skips that lookup and leaves the text to
        // SetQAText.
        if(!MobileUtils.UseMobileGoals)
        {
            if (Application.loadedLevelName != "QATestScene")
            {
                Text = Singleton<LangManager>.Instance.GetGoalText(Singleton<LevelManager>.Instance.CurrentLevel.BonusDesignGoal);
            }
            GetComponent<Collider2D>().enabled = false;
        }
        else
        {
            Text = Singleton<LangManager>.Instance.GetText("bonusGoal");
        }

        m_Beh.TMProLabel.font = Singleton<LangManager>.Instance.LocalTMProFont;
        m_Beh.TMProLabel.fontSharedMaterial = Singleton<LangManager>.Instance.LocalTMProFont.material;

        Singleton<EventManager>.Instance.Bind(GameEvent.PlantActionFinished, this, delegate(object param)
        {
            CheckBonusDesign();
        });

        // The label starts neutral whatever the progress, until the first PlantActionFinished
        // event calls CheckBonusDesign.
        MarkNeutral();
    }

    void OnDestroy()
    {
        // Unbinding this instance removes the delegate bound in Start, so later events cannot call
        // into a destroyed object.
        if(Singleton<EventManager>.Instance) // can be destroyed before us when closing app
        {
            Singleton<EventManager>.Instance.Unbind(this);
        }
    }

    void CheckBonusDesign()
    {
        BonusResult result = BonusDesignGoals.CurrentResult();

        // Any result other than Complete or Fail falls back to neutral.
        switch(result)
        {
        case BonusResult.Complete: MarkComplete();
            break;
        case BonusResult.Fail: MarkFailed();
            break;
        default: MarkNeutral();
            break;
        }
    }

    public void MarkNeutral()
    {
        m_Background.GetComponent<SpriteRenderer>().sprite = m_NeutralBackground;
        // Clearing both flags lets a later MarkComplete or MarkFailed play its effect again.
        m_Completed = false;
        m_Failed = false;

        m_Beh.TMProLabel.color = new Color32(255,255,102,255);
    }

    public void MarkComplete()
    {
        m_Background.GetComponent<SpriteRenderer>().sprite = m_GoodBackground;
        // The sprite is set before this check, so repeated calls keep the good background, but the
        // sound and effect play only once each time the completed state is entered.
        if(m_Completed)return;
        m_Completed = true;
        m_Failed = false;

        Singleton<AudioManager>.Instance.PlayFX("g_goal_bonus_complete",1.0f);

        // Only non-mobile goals spawn the particle effect; the completion sound plays either way.
        if(!MobileUtils.UseMobileGoals)
        {
            GameObject effect = Instantiate(IngameMenu.Instance.m_GoalEffectPrefab) as GameObject;
            PlayGoalEffect(effect.GetComponentInChildren<ParticleSystem>());
        }
    }

    public void MarkFailed()
    {
        m_Background.GetComponent<SpriteRenderer>().sprite = m_BadBackground;
        if(m_Failed)return;
        m_Completed = false;
        m_Failed = true;

        if(!MobileUtils.UseMobileGoals)
        {
            GameObject effect = Instantiate(IngameMenu.Instance.m_GoalEffectPrefab) as GameObject;
            PlayGoalEffect(effect.GetComponentInChildren<ParticleSystem>());
        }
    }

    public string Text
    {
        set{
            if (m_Beh == null)
            {
                return;
            }
            m_Beh.TMProLabel.text = value;
        }
    }

    public void PlayGoalEffect(ParticleSystem fx)
    {
        Transform label = transform.FindChild("label");
        Vector3 pos = label.GetComponent<Renderer>().bounds.center;
        // Moves x back by half the label width so the effect sits at the label's left edge, at its
        // vertical centre; for example, centre x 3 with extent 1.5 gives x 1.5.
        pos.x = pos.x - label.GetComponent<Renderer>().bounds.extents.x;
        fx.transform.position = pos;

        StartCoroutine(Utils.PlayEffect(fx, true));
    }
    public string SetQAText
    {
        set{
            // Unlike Text, this fetches the component itself, so it works even before Start has
            // run.
            if(m_Beh == null) m_Beh = gameObject.GetComponent<GuiBehavior> ();
            m_Beh.TMProLabel.text = value;
        }
    }

}
