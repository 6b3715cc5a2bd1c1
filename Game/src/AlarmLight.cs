/*
 * Rotating alarm beacon built from two nested child sprites: Start hides both by zeroing their
 * alpha, StartLights and StopLights fade them in or out with LeanTween over m_FadeTime, and Update
 * spins the outer sprite every frame. Because the second sprite is a child of the first, it turns
 * with it.
 */
using UnityEngine;

public class AlarmLight : MonoBehaviour
{
    private GameObject m_Light;
    private GameObject m_Light2;
    private float m_CurrentAngle;
    [SerializeField] private float m_AngularVelocity;
    [SerializeField] private float m_FadeTime;
    [SerializeField] private bool m_Clockwise;
    [SerializeField][Range(0, 255)] private int m_MaxAlpha;

	void Start ()
    {
        m_Light = transform.GetChild(0).gameObject;
        m_Light2 = m_Light.transform.GetChild(0).gameObject;
        Color c = m_Light.GetComponent<SpriteRenderer>().color;
        m_Light.GetComponent<SpriteRenderer>().color = new Color(c.r, c.g, c.b, 0f);
        c = m_Light2.GetComponent<SpriteRenderer>().color;
        m_Light2.GetComponent<SpriteRenderer>().color = new Color(c.r, c.g, c.b, 0f);
	}

    public void StartLights()
    {
        // m_MaxAlpha is on a 0 to 255 scale and is turned into LeanTween's 0 to 1 alpha, so 128
        // gives about 0.502.
        LeanTween.alpha(m_Light, (m_MaxAlpha * 1.0f)/255.0f, m_FadeTime);
        LeanTween.alpha(m_Light2, (m_MaxAlpha * 1.0f) / 255.0f, m_FadeTime);
    }

    public void StopLights()
    {
        LeanTween.alpha(m_Light, 0f, m_FadeTime);
        LeanTween.alpha(m_Light2, 0f, m_FadeTime);
    }
	
	void Update ()
    {
        int direction = (m_Clockwise) ? 1 : -1;

        m_CurrentAngle = m_CurrentAngle + (m_AngularVelocity * Time.deltaTime * direction);

        // Keeps the angle within 0 to 360: for example, 358 plus a 5-degree step gives 363, which
        // becomes 3.
        if (m_CurrentAngle < 0)
        {
            m_CurrentAngle += 360;
        }
        else if (m_CurrentAngle >= 360)
        {
            m_CurrentAngle -= 360;
        }

        m_Light.transform.localRotation = Quaternion.Euler(0, 0, m_CurrentAngle);
	}
}
