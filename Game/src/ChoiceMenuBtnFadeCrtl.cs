/*
 * Fades a button's material and its "icon" child's material together toward a target alpha over a
 * given time. FadeTo records the goal and keeps the body's current colour, and Update steps both
 * materials each frame until the time has passed. The icon then gets exactly the body's target
 * colour.
 */
using UnityEngine;

public class ChoiceMenuBtnFadeCrtl : MonoBehaviour {
    Material m_Material;

    Material m_IconMaterial;

    private bool m_Start;
    private float m_TimeSinceStart;

    private float m_TargetTime;
    private Color m_TargetColor;

    void Awake() {
        foreach (Transform sprite in transform) {
            if (sprite.name == "icon") {
                m_IconMaterial = sprite.GetComponent<Renderer>().material;
            }
        }
        m_Material = GetComponent<Renderer>().material;

        m_Start = false;
        m_TimeSinceStart = 0;
    }

    public void FadeTo(float alpha, float time) {
        m_Start = true;
        m_TimeSinceStart = 0;
        m_TargetTime = time;
        m_TargetColor = new Color(m_Material.color.r, m_Material.color.g, m_Material.color.b, alpha);
    }

    void Update() {
        if (m_Start == false) {
            return;
        }



        // The time is checked before the step, so one more frame runs after the time has passed,
        // and UpdateColor then sets the exact target.
        if (m_TimeSinceStart > m_TargetTime) {
            m_Start = false;
        }

        float deltaTime = Time.deltaTime;
        UpdateColor(deltaTime);
        m_TimeSinceStart += Time.deltaTime;
    }

    private void UpdateColor(float deltaTime) {
        if (m_TimeSinceStart >= m_TargetTime) {
            m_Material.color = m_TargetColor;
            m_IconMaterial.color = m_TargetColor;
            return;
        }

        float remains = m_TargetTime - m_TimeSinceStart;
        Color difference = (m_TargetColor - m_Material.color);
        // Each step closes deltaTime/remaining of the gap that is left, which gives a straight
        // ramp. For example, fading alpha from 0 to 1 over 0.5 s with 0.1 s frames adds 0.2 on the
        // first frame, then 0.2 of the 0.8 still left, and so on.
        Color durationColor = difference * deltaTime / remains;

        m_Material.color += durationColor;
        m_IconMaterial.color += durationColor;
    }
}
