/*
 * Draws a coloured marker sprite under a game object to show whether an action on it is possible.
 * Assigning Target (an object bubble) or FieldObj (a field object) shows or hides the marker. Show
 * picks a colour, then either uses placement values the target supplies or builds a local bounding
 * box through PrepareIndicator (a frame polygon, else a circle collider); SetPositionAndWidth then
 * scales and places the sprite from that box. Update re-runs Show every frame only while a Target
 * is set, so field-object indicators are placed only when they are assigned.
 */
using UnityEngine;

public class Indicator : MonoBehaviour
{
    public Color m_GreenColor;
    public Color m_YellowColor;
    public Color m_RedColor;

    // used when indicator represents NPC object bubble
    private ObjectBase     m_Target = null;
    // used when indicator represents field object
    private FieldThiefMode m_FieldObj = null;

    // render and size variables
    private SpriteRenderer m_Renderer;
    /// <summary>
    /// Corners of the bounding box in the object's local coordinates. They keep their previous
    /// values when no frame or collider is found, which is zero at first.
    /// </summary>
    private Vector2 m_min;
    private Vector2 m_max;

    //properties
    public ObjectBase Target
    {
        get { return m_Target; }
        set 
        { 
            m_Target = value;

            // A non-null value shows the indicator immediately; null only disables the renderer.
            if(value != null)
                Show();
            else
                Hide();
        }
    }

    public FieldThiefMode FieldObj
    {
        get { return m_FieldObj; }
        set 
        { 
            m_FieldObj = value;

            if(value != null)
                Show();
            else
                Hide();
        }
    }
    
    void Awake()
    {
		// get required components
        m_Renderer = GetComponent<SpriteRenderer>();
        // and disable rendering
        m_Renderer.enabled = false;

        // initialize size helpers
        m_min = new Vector2();
        m_max = new Vector2();
    }

    void Show(bool isUpdate = false)
    {
        // The field-object branch is checked first, so a reachable FieldObj wins over any Target
        // and is always green.
        if (m_FieldObj != null && m_FieldObj.IsReachable)
        {
            m_Renderer.material.color = m_GreenColor;

            if(!isUpdate)
                PrepareIndicator();

            SetPositionAndWidth();

            m_Renderer.enabled = true;
            return;
        }

		// A chained target continues only when it is a WorkBenchUniversal with creatures sent. The
		// early returns here and below leave the renderer's enabled state unchanged.
		if (m_Target == null || m_Target.Chained)
		{
            if (m_Target == null)
            {
                return;
            }
            // another patch, this time for marketing stand - as it isnt properly resetted after finish
            else if (! (m_Target is WorkBenchUniversal) )
            {
                return;
            }
            else if (!m_Target.areAnyCreaturesSent())
            {
                return;
            }
		}

		// Past this check the target is dead and either has no creatures sent or is a
		// WorkBenchUniversal.
		if (!m_Target.isDead() || (m_Target.areAnyCreaturesSent() && !(m_Target is WorkBenchUniversal)))
		{
			return;
		}

        //set color - priority : green, yellow, red
		if (!m_Target.IsReachable && !m_Target.AllowActionWhenNotReachable)
		{
			// The red checks come first: unreachable without permission, forced red, or missing
			// human resources. Only after them does an unaffordable action give yellow; anything
			// else is green.
			m_Renderer.material.color = m_RedColor;
		}
        else if (m_Target.SetIndicatorRed)
        {
            m_Renderer.material.color = m_RedColor;
        }
        else if (!m_Target.hasEnoughHumanResorces())
        {
            m_Renderer.material.color = m_RedColor;
        }
        else if (!m_Target.canAffordAction(false) || !m_Target.canAffordActionSpecial(false))
        {
            m_Renderer.material.color = m_YellowColor;
        }
        else
        {
            m_Renderer.material.color = m_GreenColor;
        }

        m_Renderer.enabled = true;

        // When the target supplies its own width and position, they are applied directly and the
        // bounding box is skipped.
        if (m_Target.IndicatorValuesSet)
        {
            this.transform.localScale = Vector3.one * m_Target.IndicatorWidth;
            this.transform.position = m_Target.IndicatorPosition;

            //set order in layer, now the indicator is above every object - maybe rework to balance
            m_Renderer.sortingOrder = 1000;

        }
        else
        {
            if(!isUpdate)
                PrepareIndicator();

            SetPositionAndWidth();
        }
        


    }

    void Update()
    {
        if (m_Target != null)
        {
            // Show runs with isUpdate false, so the bounding box is recomputed every frame.
            Show();
        }
    }

    void Hide()
    {
        m_Renderer.enabled = false;
    }

    void PrepareIndicator()
    {
        FrameAssist frame = null;

        if (m_Target != null)
        {
            frame = m_Target.GetComponent<FrameAssist>();
        }
        else if (m_FieldObj != null)
        {
            frame = m_FieldObj.GetComponent<FrameAssist>();
        }

        if (frame == null)
        {
            PrepareIndicatorFromCircle();
            return;
        }

        // in case no frame was defined, we're stepping into circle indicator area
        if (frame.Points.Length == 0)
        {
            PrepareIndicatorFromCircle();
            return;
        }

        // The box covers only the first polygon of the frame and is seeded from its first vertex.
        m_min.x = frame.Points[0].Verts[0].x;
        m_max.x = m_min.x;
        m_min.y = frame.Points[0].Verts[0].y;
        m_max.y = m_min.y;

        foreach (Vector2 point in frame.Points[0].Verts)
        {
            if (m_min.x > point.x)
            {
                m_min.x = point.x;
            }

            if (m_max.x < point.x)
            {
                m_max.x = point.x;
            }

            if (m_min.y > point.y)
            {
                m_min.y = point.y;
            }

            if (m_max.y < point.y)
            {
                m_max.y = point.y;
            }
        }
    }

    void PrepareIndicatorFromCircle()
    {
        CircleCollider2D circleCollider = null;

        if (m_Target != null)
        {
            circleCollider = m_Target.GetComponent<CircleCollider2D>();
        }
        else if (m_FieldObj != null)
        {
            circleCollider = m_FieldObj.GetComponent<CircleCollider2D>();
        }
        
        if (circleCollider == null)
        {
            return;
        }
        
        // The circle fallback builds a square around the collider offset; for example, offset
        // (0,1) with radius 0.5 gives min (-0.5,0.5) and max (0.5,1.5).
        m_min.x = circleCollider.offset.x - circleCollider.radius;
        m_min.y = circleCollider.offset.y - circleCollider.radius;
        
        m_max.x = circleCollider.offset.x + circleCollider.radius;
        m_max.y = circleCollider.offset.y + circleCollider.radius;
    }

    void SetPositionAndWidth()
    {
        // scale
        transform.localScale = Vector3.one;
        // The scale is reset to one first, so the renderer width is the sprite's unscaled width,
        // and the ratio makes the indicator as wide as the box; for example, box width 2 over
        // sprite width 0.5 gives scale 4.
        transform.localScale *= (m_max.x - m_min.x) / m_Renderer.bounds.size.x;

        // further modifiers
        Vector2 offset = Vector2.zero;
        float widthModifier = 1.0f;

        // position
        Vector3 offsetPos = Vector2.zero;

        // in case the one using indicator is costumer bubble
        if (m_Target != null)
        {
            if (m_Target.ObjectLevelObject.Balance != null)
            {
                offset = m_Target.ObjectLevelObject.Balance.IndicatorOffset;
                // A modifier of zero counts as unset and leaves widthModifier at 1.
                if (m_Target.ObjectLevelObject.Balance.IndicatorWidthSizeMod != 0)
                {
                    widthModifier = m_Target.ObjectLevelObject.Balance.IndicatorWidthSizeMod;
                }
                
                // The cantOpen tag turns the marker red here, overriding the colour chosen in
                // Show.
                if (m_Target.ObjectLevelObject.Balance.SpecialTag == "cantOpen")
                {
                    m_Renderer.material.color = m_RedColor;
                }
            }

            offsetPos = this.m_Target.transform.position;

            // The marker is centred horizontally on the box, and y is the box bottom plus a third
            // of the now-scaled width; for example, width 2 gives min.y plus about 0.67.
            transform.position = new Vector3(
                offsetPos.x + (m_max.x + m_min.x) /2, 
                offsetPos.y + m_min.y + m_Renderer.bounds.size.x / 3f);
        }
        // or when it is a field object
        else if(m_FieldObj != null)
        {
            offsetPos = this.m_FieldObj.transform.position;
            transform.position = offsetPos;

            // Field objects sit at the object's own position with a fixed modifier, which gives a
            // final factor of 0.8.
            widthModifier = 0.6f;
        }

        // doing same stuff for everything

        transform.position += new Vector3(offset.x, -offset.y, 0);

        // The scale moves halfway between 1 and the modifier: a modifier of 0.6 multiplies it by
        // 0.8, and 1 leaves it unchanged.
        transform.localScale *= (widthModifier + 1) / 2;

        //set order in layer, now the indicator is above every object - maybe rework to balance
        m_Renderer.sortingOrder = 1000;
    }
}
