/*
 * Draws a dotted line along a pathfinding route between two fields, using a pool of dots: red from
 * the path's first field to its last blocking field, and green from there to the end. BlinkTo
 * clears the pool, places the dots, flashes them white and starts FadeOut, which waits, fades the
 * dots out and hides them. All red dots share one material and all green dots another, so ColorTo
 * and FadeTo recolor every dot at once as Update moves those two colors toward their targets.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class PathIndicator : MonoBehaviour
{
    public Object m_PathDotPrefab;
    int m_DotIterator;
    public float m_BlinkTime = 0.08f;
    public float m_IndicatorDistance = 30f;
    public float m_WaitTime = 0.8f;
    public float m_FadeOutTime = 0.3f;
    /// <summary>
    /// Must be at least 2, because dots 0 and 1 supply the red and green materials.
    /// </summary>
    public float m_StartDotsCount = 50;
    public float m_Smoothness = 0.75f;
    public Color m_GreenColor = Color.green;
    public Color m_RedColor = Color.red;
    Material m_RedSharedMaterial;
    Material m_GreenSharedMaterial;
    bool m_Start;
    float m_TimeSinceStart;
    float m_TargetTime;
    Color m_GreenTargetColor;
    Color m_RedTargetColor;
    List<PathDot> m_Dots;
    /// <summary>
    /// Set by the first instance to wake; a later one logs an error but keeps running without
    /// replacing it.
    /// </summary>
    public static PathIndicator Instance = null;
    
    void Awake()
    {
        m_DotIterator = 0;
        m_Start = false;

        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Debug.LogError("Path Indicator already created");
        }

        m_Dots = new List<PathDot>();
        for (int i = 0; i < m_StartDotsCount; i++)
        {
            PathDot pd = (Instantiate(m_PathDotPrefab) as GameObject).GetComponent<PathDot>();
            m_Dots.Add(pd);
            pd.transform.parent = transform;
            pd.gameObject.SetActive(false);

            if (i == 0)
            {
                // Renderer.material gives this dot its own copy, which then serves as the shared
                // red material for every red dot; dot 1's copy becomes the green one.
                m_RedSharedMaterial = pd.GetComponent<Renderer>().material;
            }

            if (i == 1)
            {
                m_GreenSharedMaterial = pd.GetComponent<Renderer>().material;
            }
        }

        m_RedSharedMaterial.color = Color.red;
        m_GreenSharedMaterial.color = Color.green;
    }

    private void OnDestroy()
    {
        // Destroyed Unity objects compare equal to null, so dots that are already gone are
        // skipped.
        for (int i = m_Dots.Count - 1; i >= 0; i--)
        {
            if (m_Dots[i] != null)
            {
                Destroy(m_Dots[i].gameObject);
            }
        }
    }

    public void BlinkTo(Field HomeField, Field TargetField)
    {
        m_DotIterator = 0;
        // Stopping the previous fade first keeps it from hiding the dots placed now.
        StopCoroutine("FadeOut");
        ClearAllDots();
        Create(HomeField, TargetField);
        WhiteBlink();
        StartCoroutine("FadeOut");
    }

    private void ClearAllDots()
    {
        foreach (var dot in m_Dots)
        {
            dot.gameObject.SetActive(false);
        }
    }

    private IEnumerator FadeOut()
    {
        yield return new WaitForSeconds(m_WaitTime);
        FadeTo(0f, m_FadeOutTime);

        yield return new WaitForSeconds(m_FadeOutTime);
        ClearAllDots();
    }

    void Create(Field HomeField, Field TargetField)
    {
        if (TargetField == null)
            return;

        int blockingIndex = 0;
        var path = Singleton<PathfindingManager>.Instance.FindPathForIndicators(HomeField, TargetField);

        if(path == null)
        {
            Debug.LogError("There is no path to selected object. Your fields may not be connected.");
            return;
        }

        // blockingIndex ends as the last blocking field before the final one, or 0 if none blocks.
        for (int i = 0; i < path.Count() - 1; i++)
        {
            if (path.ElementAt(i).isBlocking())
                blockingIndex = i;
        }

        var currentPos = path.ElementAt(blockingIndex).transform.position;
        int iterator = blockingIndex;
        var nextField = path.ElementAt(blockingIndex);
        var vector = Vector3.zero;

        // Walks back from the blocking field toward field 0, dropping a red dot every
        // m_IndicatorDistance, and aims at the previous field once within m_IndicatorDistance *
        // m_Smoothness of the current one. With the defaults 30 and 0.75 and a field 70 away, dots
        // fall at 0, 30 and 60, and at 10 away the walk aims at the next field.
        while(true)
        {
            if (Vector3.Distance(currentPos, nextField.transform.position) < m_IndicatorDistance * m_Smoothness)
            {
                iterator--;

                // Past field 0, one final red dot marks the end of the walk.
                if (iterator < 0)
                {
                    AddDot(currentPos, false);
                    break;
                }

                nextField = path.ElementAt(iterator);
            }
            else
            {
                AddDot(currentPos, false);
                vector = nextField.transform.position - currentPos;
                vector.Normalize();
                currentPos += vector * m_IndicatorDistance;
            }
        }

        currentPos = path.ElementAt(blockingIndex).transform.position;
        iterator = blockingIndex;

        // A one-field path gets no green part.
        if (blockingIndex + 1 >= path.Count())
        {
            return;
        }

        nextField = path.ElementAt(blockingIndex + 1);

        vector = Vector3.zero;
        // The same walk forward to the last field places green dots, and its first green dot lands
        // on the blocking field where the red walk began; this walk's threshold uses a fixed 0.75
        // in place of m_Smoothness.
        while(true)
        {
            if (Vector3.Distance(currentPos, nextField.transform.position) < m_IndicatorDistance * 0.75)
            {
                iterator++;

                if (iterator >= path.Count())
                {
                    AddDot(currentPos, true);
                    break;
                }

                nextField = path.ElementAt(iterator);
            }
            else
            {
                AddDot(currentPos, true);
                vector = nextField.transform.position - currentPos;
                vector.Normalize();
                currentPos += vector * m_IndicatorDistance;
            }
        }
    }

    void AddDot(Vector3 currentPos, bool green)
    {
        PathDot pd;
        // Reuses pooled dots in order and grows the pool when a route needs more dots than it
        // holds; m_DotIterator counts the dots placed in this cycle.
        if (m_DotIterator >= m_Dots.Count)
        {
            pd = (Instantiate(m_PathDotPrefab, currentPos, Quaternion.identity) as GameObject)
                    .GetComponent<PathDot>();

            m_Dots.Add(pd);
            pd.transform.parent = transform;
        }
        else
        {
            pd = m_Dots[m_DotIterator];
            pd.gameObject.SetActive(true);

            pd.transform.position = currentPos;
        }

        if (green)
        {
            pd.Material = m_GreenSharedMaterial;
        }
        else
        {
            pd.Material = m_RedSharedMaterial;
        }

        m_DotIterator++;
    }

    public void ColorTo(Color greenTargetColor, Color redTargetColor, float time)
    {
        m_Start = true;
        m_TimeSinceStart = 0f;
        m_TargetTime = time;
        m_GreenTargetColor = greenTargetColor;
        m_RedTargetColor = redTargetColor;
    }

    public void FadeTo(float alpha, float time)
    {
        m_Start = true;
        m_TimeSinceStart = 0f;
        m_TargetTime = time;
        // Keeps each material's current RGB and only targets a new alpha.
        m_GreenTargetColor = new Color(m_GreenSharedMaterial.color.r, m_GreenSharedMaterial.color.g, m_GreenSharedMaterial.color.b, alpha);
        m_RedTargetColor = new Color(m_RedSharedMaterial.color.r, m_RedSharedMaterial.color.g, m_RedSharedMaterial.color.b, alpha);
    }

    void ResetColor()
    {
        ColorTo(m_GreenColor, m_RedColor, m_BlinkTime);
    }

    public void WhiteBlink()
    {
        ColorTo(Color.white, new Color(0.75f, 0.75f, 0.75f), m_BlinkTime);
        // After the white flash, ResetColor animates back to m_GreenColor and m_RedColor, which
        // also restores alpha after an earlier fade-out.
        Invoke("ResetColor", m_BlinkTime);
    }

    public void Update()
    {
        if (!m_Start)
            return;

        // The frame that passes m_TargetTime still updates, and UpdateColor then snaps to the
        // exact target.
        if (m_TimeSinceStart > m_TargetTime)
        {
            m_Start = false;
        }

        UpdateColor(m_GreenSharedMaterial, m_GreenTargetColor, Time.deltaTime);
        UpdateColor(m_RedSharedMaterial, m_RedTargetColor, Time.deltaTime);

        m_TimeSinceStart += Time.deltaTime;
    }

    void UpdateColor(Material sharedMaterial, Color targetColor, float deltaTime)
    {
        if (m_TimeSinceStart >= m_TargetTime)
        {
            sharedMaterial.color = targetColor;
            return;
        }

        // Adds the share of the remaining difference that this frame covers, so the color reaches
        // the target exactly at m_TargetTime. With 0.08 s left and a 0.02 s frame, a quarter of
        // the remaining difference is applied.
        var timeToEnd = m_TargetTime - m_TimeSinceStart;
        var colorDiff = targetColor - sharedMaterial.color;
        var colorToSet = colorDiff * deltaTime / timeToEnd;

        sharedMaterial.color += colorToSet;
    }
}
