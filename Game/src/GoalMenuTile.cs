using UnityEngine;

//script used by Goal tiles in GoalMenu panel, prefab template can be found in the panel gameobject
[RequireComponent(typeof(SpriteRenderer), typeof(GuiResponsive))]
public class GoalMenuTile : MonoBehaviour {
    /// <summary>
    /// Tile in the goal menu showing one goal's icon, counter, tick and completion background, with
    /// a hover tooltip.
    /// </summary>
    [SerializeField]
    private Sprite m_GoalIncomplete;
    [SerializeField]
    private Sprite m_GoalComplete;
    [SerializeField]
    private SpriteRenderer m_TickRenderer;
    [SerializeField]
    private TMPro.TextMeshPro m_Label;
    [SerializeField]
    private SpriteRenderer m_IconRenderer;

    private GoalTooltip m_GoalTooltip;
    private SpriteRenderer m_Renderer;
    private GuiResponsive m_Resp;
    [SerializeField]
    private float m_IndxOffsetX = 65.0f;
    private string m_ResourcePath = "game/menu/goalIcons/";
    private string m_IconNotFoundPath = "IconNotFound";
    
    // Use this for initialization
    void Awake()
    {
		//initialize variables
        m_Renderer = GetComponent<SpriteRenderer>();
        m_Resp = GetComponent<GuiResponsive>();
        // IngameMenu must already exist when the tile wakes, or the tooltip reference stays null
        // and hovering throws.
        m_GoalTooltip = IngameMenu.Instance.GoalTooltip;

        // Every tile starts incomplete until told otherwise.
        SetComplete(false);
    }

    //set corresponding goal icon - used only while preparing Menu
    public void SetIcon(string iconName)
    {
        //check if the Icon renderer is not null
        if(m_IconRenderer != null)
        {
            //try to load the icon resource and check it is not null
            Sprite iconSprite = Resources.Load<Sprite>(m_ResourcePath+iconName);
            // A missing icon only logs and keeps whatever sprite the renderer already had.
            if(iconSprite != null)
                m_IconRenderer.sprite = iconSprite;
            else
                Debug.Log("GoalMenuTile:SetIcon(): Specified icon - '" + iconName + "' couldn't be found");
        }
        //icon renderer is null, show error
        else
        {
            Debug.LogError("GoalMenuTile:SetIcon(): IconRenderer not attached");
        }
    }

    //set goal status
    public void SetComplete(bool isComplete)
    {
        //set goal to complete
        if(isComplete)
        {
            //check if the complete texture is not null
            if (m_GoalComplete != null)
            {
                //change the tile sprite to the complete one
                m_Renderer.sprite = m_GoalComplete;
            }
            else
            {
                Debug.LogError("GoalMenuTile:SetComplete(): GoalComplete sprite not attached");
            }

            //check if the tick is not null and show it
            if (m_TickRenderer != null)
            {
                m_TickRenderer.enabled = true;
            }
            else
            {
                Debug.LogError("GoalMenuTile:SetComplete(): TickRenderer not attached");
            }

            //make material bright
            if(m_IconRenderer != null)
                m_IconRenderer.material.SetFloat("_EffectAmount", 1.0f);
        }
        //set goal to incomplete
        else
        {
            //check if incomplete texture is not null
            if (m_GoalIncomplete != null)
            {
                //change the tile sprite to incomplete one
                m_Renderer.sprite = m_GoalIncomplete;
            }
            else
            {
                Debug.LogError("GoalMenuTile:SetComplete(): GoalIncomplete sprite not attached");
            }

            //check if the tick is not null and disable it
            if (m_TickRenderer != null)
            {
                m_TickRenderer.enabled = false;
            }
            else
            {
                Debug.LogError("GoalMenuTile:SetComplete(): TickRenderer not attached");
            }

            if(m_IconRenderer != null)
                m_IconRenderer.material.SetFloat("_EffectAmount", 0.0f);
        }
    }

    //set counter text
    public void SetCounter(int count, int required)
    {
        //display the text if the counter label is not null
        if (m_Label != null)
        {
            // Shows, for example, "3/5"; the values are not clamped, so a count above the
            // requirement prints as is.
            m_Label.text = count + "/" + required;
        }
        //show error
        else
        {
            Debug.LogError("GoalMenuTile:SetCounter(): Label not attached");
        }
    }

    //set corresponding index to tile which is used to count goal tile position
    public void SetIndex(int indx)
    {
        //calculate goal tile X position offset
        m_Resp.Offset = new Vector2(m_Resp.Offset.x + indx * m_IndxOffsetX, m_Resp.Offset.y);
    }

    //used by SortedOnMouseDown.cs script - tooltip controls
    public void OnSortedMouseDown()
    {
        // The tile expects a Goal on its parent; without one the tooltip gets null and fails when
        // reading the text.
        m_GoalTooltip.show(transform.parent.GetComponent<Goal>(), transform.position);
    }

    //used by SortedOnMouseDown.cs script - tooltip controls
    public void OnSortedMouseExit()
    {
        m_GoalTooltip.hide();
    }

    //used by SortedOnMouseDown.cs script - tooltip controls
    public void OnSortedMouseEnter()
    {
        m_GoalTooltip.show(transform.parent.GetComponent<Goal>(),transform.position);
    }

    //used by SortedOnMouseDown.cs script - tooltip controls
    public void OnSortedMouseUpAsButton()
    {
        // Releasing a click hides the tooltip that the press showed.
        m_GoalTooltip.hide();
    }
}
