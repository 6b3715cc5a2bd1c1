/*
 * Holds a path dot's SpriteRenderer; setting Material swaps the shared material, so all dots given
 * the same material change color together.
 */
using UnityEngine;

public class PathDot : MonoBehaviour
{
    Color m_Color;
    SpriteRenderer m_SpriteRenderer;
    Material m_SharedMaterial;

    void Awake()
    {
        m_SpriteRenderer = GetComponent<SpriteRenderer>();
    }

    public Material Material
    {
        get
        {
            return m_SpriteRenderer.sharedMaterial;

        }
        set
        {
            m_SpriteRenderer.sharedMaterial = value;
            m_Color = m_SpriteRenderer.sharedMaterial.color;
            m_Color.a = 1f;
        }

    }
}
