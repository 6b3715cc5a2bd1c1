/*
 * Crate that opens when its action finishes and spawns a resource carrying a positive amount of
 * one resource type. Awake reads that type from the m_SwitchType prefab, then moves the prefab
 * aside so the crate can create the resource itself. Opening runs in steps: the resource spawns
 * invisible, the icon fades, and a coroutine later crossfades the crate and the resource. Save
 * records whether the crate opened and whether its resource reports dead, and Load rebuilds both.
 */
using UnityEngine;
using System.Collections;

public class Crate : Obstacle 
{
	public float m_OpenTime = 0.5f;
	public int m_GainedResource;

    public GameObject m_CrateIcon;

    private string m_ResType;
    private int m_ResIdx;
	private Obstacle m_Resource;
	private Animator m_Animator;
	private Object m_ResourcePrefab;

    private bool m_isOpened;

	protected override void Awake()
	{
        base.Awake();
		m_ResType = m_SwitchType.GetComponent<LevelObject>().BalanceID;
		
		// The type picks the resource slot and the icon frame; an unmatched type leaves index 0
		// and the icon unchanged.
		if (m_ResType == "toolRes") {
			m_ResIdx = (int)ResourceType.Tool;
            m_CrateIcon.GetComponent<FrameAssist>().Frame = 0;
		}
		if (m_ResType == "seedRes") {
			m_ResIdx = (int)ResourceType.Seed;
            m_CrateIcon.GetComponent<FrameAssist>().Frame = 1;
		}
		if (m_ResType == "rockRes") {
			m_ResIdx = (int)ResourceType.Rock;
            m_CrateIcon.GetComponent<FrameAssist>().Frame = 2;
		}
		if (m_ResType == "woodRes") {
			m_ResIdx = (int)ResourceType.Wood;
            m_CrateIcon.GetComponent<FrameAssist>().Frame = 3;
		}

        // Zero means the amount comes from the crate's own first cost: a cost of -3 gives 4, and a
        // cost of 0 gives 1.
        if (m_GainedResource == 0)
			m_GainedResource = -getObjectCosts()[0] + 1;
        
		m_Animator = this.GetComponent<Animator>();
		m_Animator.enabled = false;
		
		// m_SwitchType is cleared so only m_ResourcePrefab holds the resource prefab;
		// m_BlockParentField stays set until the crate opens.
		m_BlockParentField = true;
		m_ResourcePrefab = m_SwitchType;
		m_SwitchType = null;
        m_isOpened = false;
	}
	
	protected override void Start () {
		base.Start();
    }
	
	protected override void OnActionFinish () {
		m_Animator.enabled = true;
		CreateResource();
		Utils.LeanFadeTo(m_Resource.gameObject, 0f, 0f, true, true, LeanTweenType.linear);
        Utils.LeanFadeTo(m_CrateIcon, 0f, 0.5f, true, true, LeanTweenType.linear);
		m_SwitchType = null;
		base.OnActionFinish();

        m_BlockParentField = false;
        m_isOpened = true;

        StartCoroutine(this.OnActionFinishAnimation(m_Resource));
	}

    private IEnumerator OnActionFinishAnimation(Obstacle resource)
    {
        // Waits out the icon fade, then makes the resource dead and crossfades it in over
        // m_OpenTime.
        yield return new WaitForSeconds(0.5f);
        resource.makeDead();
        Utils.LeanFadeTo(this.gameObject, 0f, m_OpenTime, true, true, LeanTweenType.linear);
        Utils.LeanFadeTo(resource.gameObject, 1f, m_OpenTime, true, true, LeanTweenType.linear);

        yield return new WaitForSeconds(m_OpenTime);
        m_Animator.enabled = false;
        makeAlive();
        Renderer.enabled = false;
        m_CrateIcon.GetComponent<Renderer>().enabled = false;
    }
	
	void CreateResource() {
		m_Resource = ((GameObject)Instantiate(m_ResourcePrefab, transform.position+ new Vector3(m_SwitchTypeOffset.x, m_SwitchTypeOffset.y, 0f), Quaternion.identity)).GetComponent<Obstacle>();
		
		int[] nObjectCosts = new int[5];
		// Only the slot for m_ResIdx is set; the other four costs stay 0.
		nObjectCosts[m_ResIdx] = m_GainedResource;
		
		m_Resource.SetCustomObjectCost(nObjectCosts);
		
		m_Resource.makeAlive();
		Utils.BilinearPositionFix(m_Resource.gameObject);
		m_Resource.ObjectLevelObject.SortPoint = new Vector2(0f, -1f);
        m_Resource.ParentField = ParentField;
		ParentField.AssignObject(m_Resource);
	}

    public override string UniqueID
    {
        get { return string.Format("{0}_{1}_{2}_creature", name, ParentField.transform.position.x, ParentField.transform.position.y); }
    }

    public override void Save(StateContext ctx)
    {
        base.Save(ctx);
        ctx["m_isOpened"] = m_isOpened;
        // m_resource is true only when a resource exists and reports dead; Load then recreates it.
        if (m_Resource != null)
        {
            if (m_Resource.isDead())
                ctx["m_resource"] = true;
            else
                ctx["m_resource"] = false;
        }
        else
        {
            ctx["m_resource"] = false;
        }
    }

    public override void Load(StateContext ctx)
    {
        base.Load(ctx);
        m_isOpened = System.Convert.ToBoolean(ctx["m_isOpened"]);
        if (System.Convert.ToBoolean(ctx["m_resource"]))
            CreateResource();
        if (m_isOpened)
        {
            makeAlive();
            Utils.LeanFadeTo(this.gameObject, 0f, 0f, true, true, LeanTweenType.linear);
        }
    }

    public override bool isDead()
    {
        return !m_isOpened;
	}
}
