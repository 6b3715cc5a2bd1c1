/*
 * Shows an integer score in a child TextMeshPro label; Awake makes an attached GuiBehavior
 * unclickable if there is one.
 */
using UnityEngine;
using TMPro;

public class Score : MonoBehaviour
{
    TextMeshPro m_Score;

    void Awake() 
    {
        m_Score = GetComponentInChildren<TextMeshPro>();
        GuiBehavior guiBehavior = GetComponent<GuiBehavior>();

        if (guiBehavior != null)
        {
            guiBehavior.Clickable = false;
        }
    }

    public int ScoreText
    {
        set { m_Score.text = value.ToString(); }
    }

}
