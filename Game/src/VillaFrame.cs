/*
 * Swaps the SpriteRenderer's sprite between the assigned green and red sprites when SetGreen or
 * SetRed is called.
 */
using UnityEngine;

public class VillaFrame : MonoBehaviour
{
    public Sprite m_green;
    public Sprite m_red;

    private SpriteRenderer m_renderer;

    private void Awake()
    {
        m_renderer = (SpriteRenderer) GetComponent(typeof (SpriteRenderer));
    }

    public void SetGreen()
    {
        m_renderer.sprite = m_green;
    }

    public void SetRed()
    {
        m_renderer.sprite = m_red;
    }
}
