using UnityEngine;

/// <summary>
/// This script controls the behaviour of A06SecurityGuards
/// </summary>
public class A06SecurityGuards : MonoBehaviour
{
    /// <summary>
    /// The three security guards.
    /// </summary>
    A06SecurityguardStory securityguardStory1;
    A06SecurityguardStory securityguardStory2;
    A06SecurityguardStory securityguardStory3;

    BoxCollider2D m_collider;
    /// <summary>
    /// The total number of guards.
    /// </summary>
    int m_totalGuards;
    /// <summary>
    /// The number of arrived guards.
    /// </summary>
    int m_arrivedGuards;

    /// <summary>
    /// Initialize this instance.
    /// </summary>
    void Awake()
    {
        securityguardStory1 = transform.FindChild("securityguardStory1").GetComponent<A06SecurityguardStory>();
        securityguardStory2 = transform.FindChild("securityguardStory2").GetComponent<A06SecurityguardStory>();
        securityguardStory3 = transform.FindChild("securityguardStory3").GetComponent<A06SecurityguardStory>();
        securityguardStory1.ParentField = GameObject.Find("fieldStart1").GetComponent<Field>();
        securityguardStory2.ParentField = GameObject.Find("fieldStart2").GetComponent<Field>();
        securityguardStory3.ParentField = GameObject.Find("fieldStart3").GetComponent<Field>();
        m_collider = transform.GetComponent<BoxCollider2D>();
        // An orthographic camera's size is half the view height, so doubling gives the full
        // height; with size 5 on a 1920x1080 screen the box is about 17.8 by 10 world units.
        float height = Camera.main.orthographicSize * 2.0f;
        float width = height * Screen.width / Screen.height;
        m_collider.size = new Vector2(width, height);
        // The screen-sized trigger stays off until the chase starts in ChaseAfterPlayer.
        m_collider.enabled = false;
    }

    /// <summary>
    /// The three security guards chase after player once he/she steals the laptop. 
    /// </summary>
    public void ChaseAfterPlayer()
    {
        m_collider.enabled = true; 
        // Each guard starts at its own fieldStart field from Awake and runs to a different target
        // field.
        securityguardStory1.Goto(GameObject.Find("field2").GetComponent<Field>());
        securityguardStory2.Goto(GameObject.Find("field3").GetComponent<Field>());
        securityguardStory3.Goto(GameObject.Find("field4").GetComponent<Field>());
        // The guards' renderers are only switched on here, when the chase begins.
        securityguardStory1.GetComponent<Renderer>().enabled = true;
        securityguardStory2.GetComponent<Renderer>().enabled = true;
        securityguardStory3.GetComponent<Renderer>().enabled = true;
    }
    void Update()
    {
        // The level finishes only after all three guards report arrival, in any order.
        if (securityguardStory1.hasArrived && securityguardStory2.hasArrived && securityguardStory3.hasArrived)
        {
            GameWorld.Instance.OnLevelFinishedAfterDialoguePart();
            m_collider.enabled = false;
            // Destroying this component stops Update, so the level-finished call runs only once.
            Destroy(this);
        }
    }
}
