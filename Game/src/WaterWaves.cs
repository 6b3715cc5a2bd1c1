/*
 * Sizes a sprite to fill the main camera's view and drives a scrolling, tinted water shader on it.
 * Awake first measures the sprite and scales the object. It then takes blend colour, tile size,
 * pan speed and animation duration from the current level's strings, or from the inspector fields
 * when no level is loaded and custom water is enabled, and writes the fixed shader parameters.
 * Each LateUpdate feeds the wrapped pan offset to the shader. UpdateSize must run first, since
 * every later ratio divides by the tile size it stores.
 */
using UnityEngine;


public class WaterWaves : MonoBehaviour
{
    public bool                 m_CustomEnabled;

    private Renderer            m_Renderer;
    public Color                m_CustomWaterBlend = Color.white;
    public Vector2              m_CustomTileSize   = Vector2.one;
    public Vector2              m_CustomPanSpeed   = Vector2.zero;

    private Vector2             m_vTexTileSize     = Vector2.one;
    private Vector2             m_vNumTexTiles     = Vector2.one;
    private Color               m_cBlendColor      = Color.white;
    private Vector2             m_vPanSpeed        = Vector2.zero;
    private Vector2             m_vPanCurrent      = Vector2.zero;
    private Vector2             m_vTileScale       = Vector2.one;

    // Use this for initialization
    void Awake ()
    {
        m_Renderer = GetComponent<Renderer>();

        UpdateSize();

        LevelManager.LevelData level = Singleton<LevelManager>.Instance.CurrentLevel;
        if (level == null)
        {
            // With no level loaded the component stays active only when custom water is enabled;
            // otherwise nothing is written to the material.
            enabled = m_CustomEnabled;
            if(m_CustomEnabled)
                CustomWaterCreation();
        }
        else
        {
            if (!level.HasWater)
            {
                // Without water the component is disabled so panning stops, but the colour, scale
                // and animation settings below are still applied.
                enabled = false;
            }

            if (!string.IsNullOrEmpty(level.WaterBlend))
            {
                m_cBlendColor = Utils.ToColor(level.WaterBlend);
            }

            if (!string.IsNullOrEmpty(level.WaterTileSize))
            {
                Vector2 vTileSize = Utils.ToVector2(level.WaterTileSize);
                // The level tile size is in the same units as the sprite rect, so asking for 256
                // on a 128 pixel tile gives a scale of 2.
                m_vTileScale.x = vTileSize.x/m_vTexTileSize.x;
                m_vTileScale.y = vTileSize.y/m_vTexTileSize.y;
            }

            if (!string.IsNullOrEmpty(level.WaterPan))
            {
                Vector2 vPan = Utils.ToVector2(level.WaterPan);
                // Pan becomes tile widths per second stretched by the tile scale: 64 per second on
                // a 128 tile at scale 2 gives 1.0, and the vertical sign is then flipped for the
                // shader.
                m_vPanSpeed.x = vPan.x/m_vTexTileSize.x * m_vTileScale.x;
                m_vPanSpeed.y = vPan.y/m_vTexTileSize.y * m_vTileScale.y;
                m_vPanSpeed.y = -m_vPanSpeed.y;
            }

            if (!string.IsNullOrEmpty(level.WaterAnimationSpeed))
            {
                float AnimationDuration = Utils.ToFloat(level.WaterAnimationSpeed);

                Animator anim = GetComponent<Animator>();
                AnimatorClipInfo[] currClip = anim.GetCurrentAnimatorClipInfo(0);
                if (currClip.Length > 0)
                {
                    if (currClip[0].clip != null)
                    {
                        AnimationClip clip = currClip[0].clip;
                        // The animator speed stretches the first clip of layer 0 to the requested
                        // duration: a 2 second clip with a duration of 4 plays at 0.5.
                        float WaterAnimationSpeed = clip.length / AnimationDuration;
                        anim.speed = WaterAnimationSpeed;
                    }
                }

            }

            // For WaterAnimation to work with any tile and pan speed combination,
            // the shader needs to have a scaling and the animation clip should be 
            // the same as the pan num tiles.
            m_Renderer.material.SetVector("_ScaleAndTileSize", new Vector4(transform.localScale.x / m_vTileScale.x, transform.localScale.y / m_vTileScale.y, 1 / m_vNumTexTiles.x, 1 / m_vNumTexTiles.y) );
            // The vector set just above carries the object scale divided by the tile scale in x
            // and y, and in z and w the fraction of the texture one tile covers, for example 0.25
            // when a 512 texture holds 128 pixel tiles.
            m_Renderer.material.SetColor("_BlendColor", m_cBlendColor);
        }
    }

    void Start ()
    {
    }

    void LateUpdate ()
    {
        if (!enabled)
        {
            return;
        }

        UpdatePan();

        // Offsets are recomputed from level time rather than accumulated per frame, so they never
        // drift.
        m_Renderer.material.SetFloat("_PanX", m_vPanCurrent.x);
        m_Renderer.material.SetFloat("_PanY", m_vPanCurrent.y);
    }

    private void UpdateSize ()
    {
        // An orthographic camera sees twice its size in height, and the width follows from the
        // aspect: size 5 at aspect 1.6 gives 10 by 16 world units.
        float ortSize = Camera.main.orthographicSize * 2;
        float width = ortSize * Camera.main.aspect;

        SpriteRenderer   sprRenderer = GetComponent<SpriteRenderer>();
        m_vTexTileSize      = new Vector2(sprRenderer.sprite.rect.width, sprRenderer.sprite.rect.height);

        Vector2 vTexSize    = new Vector2(sprRenderer.material.mainTexture.width, sprRenderer.material.mainTexture.height);
        // Tiles packed in the texture per axis, e.g. a 512 texture of 128 pixel tiles holds 4.
        m_vNumTexTiles      = new Vector2(vTexSize.x/m_vTexTileSize.x, vTexSize.y/m_vTexTileSize.y);


        transform.position = Vector3.zero;
        // Scale divides the view size by the tile pixels, so a 128 pixel sprite on a 16 unit wide
        // view gets an x scale of 0.125.
        transform.localScale = new Vector3(width / m_vTexTileSize.x, ortSize / m_vTexTileSize.y, 1.0f);
    }

    private void UpdatePan()
    {
        // Each axis wraps into 0 to 1; negative offsets count back from 1, so -2.25 becomes 0.75
        // and an exact -2 becomes 1.
        m_vPanCurrent = m_vPanSpeed * Time.timeSinceLevelLoad;
        if(m_vPanCurrent.x < 0.0f)
        {
            m_vPanCurrent.x = 1 - (-m_vPanCurrent.x % 1.0f);
        }
        else
        {
            m_vPanCurrent.x %= 1.0f;
        }

        if(m_vPanCurrent.y < 0.0f)
        {
            m_vPanCurrent.y = 1 - (-m_vPanCurrent.y % 1.0f);
        }
        else
        {
            m_vPanCurrent.y %= 1.0f;
        }
    }

    private void CustomWaterCreation()
    {
        // Mirrors the level branch of Awake using inspector values, with a fixed 3 second
        // animation duration.
        m_cBlendColor = m_CustomWaterBlend;

        m_vTileScale.x = m_CustomTileSize.x / m_vTexTileSize.x;
        m_vTileScale.y = m_CustomTileSize.y / m_vTexTileSize.y;

        m_vPanSpeed.x = m_CustomPanSpeed.x / m_vTexTileSize.x * m_vTileScale.x;
        m_vPanSpeed.y = m_CustomPanSpeed.y / m_vTexTileSize.y * m_vTileScale.y;
        m_vPanSpeed.y = -m_vPanSpeed.y;

        // Custom water animation is hardcoded
        float WaterDeafultAnimationDuration = 3.0f;
        Animator anim = GetComponent<Animator>();
        AnimatorClipInfo[] currClip = anim.GetCurrentAnimatorClipInfo(0);
        if (currClip.Length > 0)
        {
            if (currClip[0].clip != null)
            {
                AnimationClip clip = currClip[0].clip;
                float WaterAnimationSpeed = clip.length / WaterDeafultAnimationDuration;
                anim.speed = WaterAnimationSpeed;
            }
        }

        // For WaterAnimation to work with any tile and pan speed combination,
        // the shader needs to have a scaling and the animation clip should be 
        // the same as the pan num tiles.
        m_Renderer.material.SetVector("_ScaleAndTileSize", new Vector4(transform.localScale.x / m_vTileScale.x, transform.localScale.y / m_vTileScale.y, 1 / m_vNumTexTiles.x, 1 / m_vNumTexTiles.y) );
        m_Renderer.material.SetColor("_BlendColor", m_cBlendColor);
    }

}
