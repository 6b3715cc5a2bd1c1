using UnityEngine;

//used in GoalMenu panel to display rest of the goal description
[RequireComponent(typeof(GuiResizable))]
public class GoalTooltip : MonoBehaviour {

    [SerializeField]
    private TMPro.TextMeshPro m_DescLabel;
    [SerializeField]
    private float m_FadeTime;
    //position of the main background
    [SerializeField]
    private float m_TooltipOffsetX;
    [SerializeField]
    private float m_TooltipOffsetY;
    private GuiResizable m_GuiController;
    
    // Use this for initialization
    void Awake()
    {
        m_GuiController = GetComponent<GuiResizable>();
        Utils.SetOpacity(gameObject, 0.0f, true);
    }

    //called to refresh complete description and show tooltip
    public void show(Goal goal,Vector3 goalTilePos)
    {
        m_DescLabel.text = GetGoalDescription(goal);
        // The mesh must be rebuilt now so the renderer bounds read in AdjustBackground match the
        // new text.
        m_DescLabel.ForceMeshUpdate();

        AdjustBackground(goalTilePos);

        showComponents(true);
    }

    //called to hide tooltip
    public void hide()
    {
        showComponents(false);
    }

    //get rest of the goal description if the complete goal plus goal variables are written in goals led
    private string GetGoalDescription(Goal goal)
    {
        string goalText = goal.Text;
        // Only the part before the first "(" is shown; "Grow roses (5)" becomes "Grow roses ".
        // Text without a bracket is shown whole.
        int pureDescIndx = goalText.IndexOf("(");

        if (pureDescIndx >= 0)
        {
            return goalText.Substring(0,pureDescIndx);
        }

        return goalText;
    }

    private void AdjustBackground(Vector3 goalTilePos)
    {
        // default values
        float textWidth = m_DescLabel.GetComponent<Renderer>().bounds.size.x;
        float textHeight = 20f; // NOTE: can be also read in the same way as textWidth, but since it's larger than background, doesn't make sense
        
        // setting data to gui component
        m_GuiController.PixelContentSize = new Vector2(textWidth, textHeight);

        Vector2 tempGoalTilePos = goalTilePos;
        // PixelSize is read after PixelContentSize is set, so it reflects the new text width.
        Vector2 tempTooltipSize = m_GuiController.PixelSize;

        // checking if the tooltip is not hiden behind left border
        if (IsHidenLeft(tempGoalTilePos, tempTooltipSize))
        {
            // Shifts the tooltip so its left edge sits on the left screen border: aspect times
            // orthographic size is the half width of the view in world units.
            tempGoalTilePos.x += -Camera.main.aspect * Camera.main.orthographicSize - tempGoalTilePos.x + tempTooltipSize.x/2.0f;
        }

        // Only the left border is checked; the right side and the top are not corrected.
        tempGoalTilePos.y += m_TooltipOffsetY;

        // positioning the tooltip
        transform.position = tempGoalTilePos;
    }

    // method to check whether the panel is not out of screen
    bool IsHidenLeft(Vector2 position, Vector2 size)
    {
        // True when the tooltip's left edge, centre minus half width, lies left of the camera's
        // left border; assumes the camera is centred on x 0.
        if ((position.x - size.x / 2) < -Camera.main.aspect * Camera.main.orthographicSize)
		{
            return true;
		}

        return false;
    }

    //method to handle showing of the tooltip
    void showComponents(bool isTrue)
    {
        if (isTrue)
        {
            Utils.LeanFadeTo(this.gameObject, 1.0f, m_FadeTime, true, true, LeanTweenType.linear);
        }
        else
        {
            Utils.LeanFadeTo(this.gameObject, 0.0f, m_FadeTime, true, true, LeanTweenType.linear);
        }
    }
}
