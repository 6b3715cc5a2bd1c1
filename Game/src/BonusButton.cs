/*
 * Drives one on-screen bonus button through a cycle of ready, active and recharging. Awake loads
 * the bonus's text and its duration and cooldown, converted from milliseconds to seconds, and
 * Update counts down whichever timer is running, showing progress through the overlay material's
 * "_Cutoff" value. A short click calls ActivateBonus; when the duration runs out, UpdateDuration
 * starts a full cooldown and tells BonusMenu; when the cooldown runs out, TurnIntoActive makes the
 * button clickable again. Press timing separates a click from a hold that only shows the tooltip.
 */
using UnityEngine;

public class BonusButton : MonoBehaviour
{
    /// <summary>
    /// Played on activation and on recharge; it is set only through the RespawnEffect setter.
    /// </summary>
    private ParticleSystem m_RespawnEffect;

    public string m_BonusName;

    private Transform m_ButtonActiveOverlay;

    private GuiBehavior m_ButtonBehavior;

    private bool m_bActivated;
    private bool m_bVisible;

    /// <summary>
    /// Becomes true once a press has been held 0.75 s, so that release shows the tooltip without
    /// activating the bonus.
    /// </summary>
    private bool m_FromTouch;

    public ParticleSystem RespawnEffect
    {
        get
        {
            return this.m_RespawnEffect;
        }
        // This must run after Awake, because it reads the overlay's renderer that Awake finds, and
        // before any activation or recharge, which both play this effect. The effect goes on the
        // Gui layer and one sorting order above the overlay so its particles draw on top of the
        // button.
        set
        {
            this.m_RespawnEffect = value;
            this.m_RespawnEffect.gameObject.layer = LayerMask.NameToLayer("Gui");
            this.m_RespawnEffect.GetComponent<Renderer>().sortingLayerID = this.m_ButtonActiveOverlay.GetComponent<Renderer>().sortingLayerID;
            this.m_RespawnEffect.GetComponent<Renderer>().sortingOrder = this.m_ButtonActiveOverlay.GetComponent<Renderer>().sortingOrder + 1;
            this.m_RespawnEffect.transform.position = this.transform.position;
            this.m_RespawnEffect.name = "FX_" + this.m_RespawnEffect.name;
        }
    }

    public string BonusName
    {
        get
        {
            return m_BonusName;
        }
    }

    public BonusTooltip BonusTooltip { get; set; }

    public string BonusTitle { get; private set; }

    public string BonusDesc { get; private set; }

    public float BonusDuration { get; private set; }

    public float BonusCooldown { get; private set; }

    public float BonusModifier { get; private set; }

    public bool Activated
    {
        get
        {
            return this.m_bActivated;
        }
        // The overlay is shown or hidden along with the flag and forced to frame 3; clickability
        // and timers are left untouched.
        set
        {
            this.m_bActivated = value;
            this.m_ButtonActiveOverlay.gameObject.SetActive(value);
            this.m_ButtonActiveOverlay.GetComponent<FrameAssist>().Frame = 3;
            this.m_ButtonActiveOverlay.GetComponent<Renderer>().enabled = (value);
        }
    }

    public float CurrentCooldown { get; set; }

    public float CurrentDuration { get; set; }

    public bool Visible
    {
        get
        {
            return this.m_bVisible;
        }
        // The overlay is hidden whatever the value of Activated.
        set
        {
            this.m_bVisible = value;
            this.gameObject.SetActive(value);
            this.m_ButtonActiveOverlay.gameObject.SetActive(false);
        }
    }

    public bool Clickable
    {
        get
        {
            return m_ButtonBehavior.Clickable;

        }
        set
        {
            this.m_ButtonBehavior.Clickable = value;
        }
    }

    public bool EnableCollider
    {
        set
        {
            this.gameObject.GetComponent<Collider2D>().enabled = value;
        }
    }

    private void Awake()
    {
        var lang = Singleton<LangManager>.Instance;
        BalanceManager.BonusData bonusData = Singleton<BalanceManager>.Instance.GetBonusById(this.m_BonusName);

        this.m_ButtonActiveOverlay = this.gameObject.transform.FindChild("bonusButtonActive");

        this.BonusTitle = lang.GetText("bonus_" + this.m_BonusName + "_name");
        this.BonusDesc = lang.GetText("bonus_" + this.m_BonusName + "_desc");
        // Balance values are in milliseconds, so 15000 becomes 15 s. In either frenzy mode, fixed
        // values of 15 s and 30 s replace the balance data.
        this.BonusDuration = bonusData.Duration / 1000.0f;
        this.BonusCooldown = bonusData.Cooldown / 1000.0f;
        this.BonusModifier = bonusData.Modifier;
        if(GameWorld.Instance.AnimalFrenzy || GameWorld.Instance.CoinFrenzy){
            this.BonusDuration = 15;
            this.BonusCooldown = 30;
        }

        this.m_ButtonBehavior = this.transform.GetComponent<GuiBehavior>();

        // The button starts with no duration and no cooldown.
        this.Activated = false;
        this.CurrentCooldown = 0;
        this.CurrentDuration = 0;
    }
    
    private void Update()
    {
        // Both timers freeze once the level is finished.
        if (GameWorld.Instance.IsLevelFinished)
        {
            return;
        }

        if (this.CurrentCooldown > 0)
        {
            UpdateCooldown();
        }

        if (Activated)
        {
            this.UpdateDuration();
        }
    }

    private void UpdateCooldown()
    {
        this.CurrentCooldown -= Time.deltaTime;
        // Cutoff falls from 1 to 0 as the cooldown runs down: with a 30 s cooldown and 15 s left
        // it is 0.5.
        this.m_ButtonActiveOverlay.GetComponent<Renderer>().material.SetFloat("_Cutoff", this.CurrentCooldown / this.BonusCooldown);


        // The last frame can leave the value slightly negative; TurnIntoActive resets it to 0.
        if (this.CurrentCooldown <= 0)
        {
            this.TurnIntoActive();
        }
    }
     
    private void UpdateDuration()
    {
        this.CurrentDuration -= Time.deltaTime;
        // Cutoff rises from 0 to 1 over the active time: with a 15 s duration and 5 s left it is 1
        // - 5/15 ≈ 0.67.
        this.m_ButtonActiveOverlay.GetComponent<Renderer>().material.SetFloat("_Cutoff", 1-(this.CurrentDuration / this.BonusDuration));


        if (this.CurrentDuration <= 0)
        {
            this.m_ButtonActiveOverlay.GetComponent<Renderer>().material.SetFloat("_Cutoff", 1);
            this.CurrentDuration = 0;
            // This must come before TurnIntoCooldown, because the setter deactivates the overlay
            // that TurnIntoCooldown then reactivates at frame 0. In the other order the overlay
            // would stay hidden during the cooldown. A modifier of 1.0 always gives a full
            // cooldown.
            this.Activated = false;

            this.TurnIntoCooldown(1.0f);
            BonusMenu.Instance.OnFinishedBonus(this);
        }
    }

    private void ActivateBonus()
    {
        // A bonus that is still recharging ignores the click.
        if (this.CurrentCooldown > 0)
        {
            return;
        }

        this.CurrentDuration = this.BonusDuration;
        this.Activated = true;
        // The button stays unclickable until TurnIntoActive, so the bonus cannot be triggered
        // again while it is active.
        this.m_ButtonBehavior.Clickable = false;
        this.m_RespawnEffect.transform.position = this.transform.position;
        StartCoroutine(Utils.PlayEffect(m_RespawnEffect));


        BonusMenu.Instance.OnActivatedBonus(this);
    }

    /// <summary>
    /// A zero cooldown becomes BonusCooldown * cd_modifier. A running cooldown moves toward full by
    /// that fraction: with a 30 s cooldown, 10 s left and a modifier of 0.5, it becomes 10 + (30 -
    /// 10) * 0.5 = 20.
    /// </summary>
    public void TurnIntoCooldown(float cd_modifier)
    {
        if (this.CurrentCooldown <= 0)
        {
            this.CurrentCooldown = this.BonusCooldown * cd_modifier;
        }
        else
        {
            this.CurrentCooldown += (this.BonusCooldown - this.CurrentCooldown) * cd_modifier;
        }

        this.m_ButtonBehavior.Clickable = false;
        this.m_ButtonActiveOverlay.GetComponent<FrameAssist>().Frame = 0;
        this.m_ButtonActiveOverlay.gameObject.SetActive(true);
        this.m_ButtonActiveOverlay.GetComponent<Renderer>().enabled = true;
    }

    public void TurnIntoActive()
    {
        this.CurrentCooldown = 0;
        this.m_ButtonBehavior.Clickable = true;
        this.m_ButtonActiveOverlay.gameObject.SetActive(false);
        // The recharge sound is skipped while it is already playing, so several buttons recharging
        // together do not stack it.
        if(!Singleton<AudioManager>.Instance.IsPlayingFX("g_bonus_recharge"))
        {
            Singleton<AudioManager>.Instance.PlayFX("g_bonus_recharge", 1);
        }
        this.m_RespawnEffect.transform.position = this.transform.position;
        StartCoroutine(Utils.PlayEffect(m_RespawnEffect));
    }

    // -- Mouse Button Events

    public void OnSortedMouseDown()
    {
        this.BonusTooltip.show(this);
        // If no exit or release cancels this within 0.75 s, the press counts as a hold.
        Invoke("SetTouch", 0.75f);
    }


    public void OnSortedMouseExit()
    {
        this.BonusTooltip.hide();
        if (this.IsInvoking("SetTouch"))
        {
            this.CancelInvoke("SetTouch");
        }
        // Leaving the button cancels any pending hold and clears the flag, so the next press
        // starts fresh.
        this.m_FromTouch = false;
    }
    public void OnSortedMouseEnter()
    {
        this.BonusTooltip.show(this);
    }
    public void OnSortedMouseUpAsButton()
    {
        // Activation happens only on a short press of a clickable button; every release hides the
        // tooltip and resets the hold state.
        if (this.m_ButtonBehavior.Clickable && !m_FromTouch)
        {
            this.ActivateBonus();
        }
            this.BonusTooltip.hide();
            this.m_FromTouch = false;
            if (this.IsInvoking("SetTouch"))
            {
                this.CancelInvoke("SetTouch");
            }
    }
    void SetTouch()
    {
        this.m_FromTouch = true;
    }
}
