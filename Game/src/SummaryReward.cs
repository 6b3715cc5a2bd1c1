/*
 * Shows a reward line whose number or time counts up from a start value to a final value. The
 * RewardText setter splits a "label: amount" string and places the label and amount text meshes
 * side by side. It must run before any counting, because it caches the amount mesh that
 * setAmountText writes to. startCounter sets the range and duration, and Update advances the shown
 * value each frame until it reaches the final value. onCounterEnd, or instantShow for an immediate
 * result, plays the finishing sound and the optional particle effect.
 */
using UnityEngine;

public class SummaryReward : MonoBehaviour
{
    protected string m_RewardText;
    protected string m_AmountText;

    protected bool m_Started;
    protected float m_StartValue;
    protected float m_FinalValue;
    protected float m_DifferenceValue;

    protected bool m_IsTime;

    protected float m_DeltaTime;
    protected float m_CounterTime;

    protected TMPro.TextMeshPro m_RewardAmountTextMesh;

    public bool Started { get { return m_Started; } }

    public float FinalValue { set { m_FinalValue = value; } }
    public bool IsTime { set { m_IsTime = value; } }

    public virtual string RewardText
    {
        set
        {
            string delimiter = string.Empty;

            // The full-width colon is checked first, and the ASCII colon is used otherwise; the
            // part after the delimiter must contain the [AMOUNT] marker that replaceString needs.
            if (value.Contains("：")) // special character
                delimiter = "：";
            else
                delimiter = ":";

            string[] tempSplit = value.Split(delimiter[0]);
            m_RewardText = tempSplit[0] + delimiter;
            m_AmountText = tempSplit[1];

            Transform rewardText = gameObject.transform.FindChild("summaryRewardText");
            Transform rewardAmountText = gameObject.transform.FindChild("summaryRewardAmountText");
            m_RewardAmountTextMesh =  rewardAmountText.GetComponentInChildren<TMPro.TextMeshPro>();
            m_RewardAmountTextMesh.text = getReplacedAmountText(m_FinalValue);

            // The label is first measured with the final amount appended, and it is then shifted
            // left by the amount mesh's half-width.
            rewardText.GetComponent<TMPro.TextMeshPro>().text = m_RewardText + getReplacedAmountText(m_FinalValue);
            m_RewardAmountTextMesh.ForceMeshUpdate();
            rewardText.GetComponent<TMPro.TextMeshPro>().ForceMeshUpdate();
            float originPoistionX = rewardText.GetComponent<Renderer>().bounds.extents.x;
            float amountSize = rewardAmountText.GetComponent<Renderer>().bounds.extents.x;
            Vector3 pos = rewardText.transform.position;
            rewardText.position = new Vector3(pos.x - amountSize, pos.y, 0f);

            rewardText.GetComponent<TMPro.TextMeshPro>().text = m_RewardText;
            rewardText.GetComponent<TMPro.TextMeshPro>().ForceMeshUpdate();
            // This is needed to not touch amount part. 
            originPoistionX = rewardText.GetComponent<Renderer>().bounds.max.x;
            pos = rewardText.transform.position;
            rewardAmountText.position = new Vector3(originPoistionX, pos.y, 0f);
        }
    }

    public ParticleSystem SummaryLineEffect { get; set; }

    void Start()
    {
        m_DeltaTime = 0f;
        m_Started = false;
        m_FinalValue = 0f;
    }

    void Update()
    {
        if (m_Started)
        {
            // Each frame adds frame time divided by m_CounterTime, so from zero this progress
            // reaches 1 after m_CounterTime seconds.
            m_DeltaTime += Time.deltaTime / m_CounterTime;

            // Example: start 10, difference 95 and progress 0.25 give CeilToInt(23.75) = 24, so 34
            // is shown.
            float val = m_StartValue + Mathf.CeilToInt(m_DifferenceValue * m_DeltaTime);
            // Once the rounded value reaches or passes the final value, the exact final value is
            // shown and counting stops; the end sound and effect are not triggered here.
            if (val < m_FinalValue)
            {
                setAmountText(val);
            }
            else
            {
                setAmountText(m_FinalValue);
                m_Started = false;
            }
        }
    }

    public void startCounter(float startValue, float finalValue, bool isTime, float counterSpeed, out float timeInSeconds)
    {
        m_IsTime = isTime;
        m_FinalValue = finalValue;
        m_StartValue = startValue;
        m_DifferenceValue = finalValue - startValue;
        // A final value below the start gives a zero range and a zero duration, so the counter
        // never starts and the start value stays shown.
        if (m_DifferenceValue < 0f)
            m_DifferenceValue = 0f;
        // The duration is one second per 100 units, capped at counterSpeed: a difference of 50
        // with counterSpeed 2 gives 0.5 s, while a difference of 500 gives 2 s.
        if (m_DifferenceValue < counterSpeed * 100f)
            m_CounterTime = m_DifferenceValue / 100f;
        else
            m_CounterTime = counterSpeed;
        setAmountText(m_StartValue);

        if (m_CounterTime > 0f)
            m_Started = true;

        timeInSeconds = m_CounterTime;

        // Any count sound still playing is stopped before it is restarted, so repeated calls don't
        // stack it.
        if (AudioManager.Instance.IsPlayingFX("gui_points_count"))
            AudioManager.Instance.StopFX("gui_points_count");

        AudioManager.Instance.PlayFX("gui_points_count", transform, 1.0f);
    }

    public void onCounterEnd()
    {
        if (AudioManager.Instance.IsPlayingFX("gui_points_count"))
            AudioManager.Instance.StopFX("gui_points_count");

        AudioManager.Instance.PlayFX("gui_points_counted", transform, 1.0f);

        if (SummaryLineEffect != null)
        {
            SummaryLineEffect.transform.position = transform.position + new Vector3(3f, 10f);
            StartCoroutine(Utils.PlayEffect(SummaryLineEffect, false));
        }
    }

    /// <summary>
    /// Skips the animation: the final value is shown at once and the end sound and effect run.
    /// </summary>
    public void instantShow()
    {
        m_Started = false;
        setAmountText(m_FinalValue);

        onCounterEnd();
    }

    protected void setAmountText(float val)
    {
        m_RewardAmountTextMesh.text = getReplacedAmountText(val);
    }

    protected string getReplacedAmountText(float val)
    {
        // Whole numbers are truncated by the int cast, not rounded.
        if (!m_IsTime)
            return replaceString(m_AmountText, ((int)val).ToString());
        else
            return replaceString(m_AmountText, Utils.TimeToString(val));
    }

    protected string replaceString(string str, string into)
    {
        // Everything from the marker on is replaced by the value; without the marker, IndexOf
        // returns -1 and Remove throws.
        int resultEnd = str.IndexOf("[AMOUNT]");
        str = str.Remove(resultEnd);
        str += into;
        return str;
    }
}
