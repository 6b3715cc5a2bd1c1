/*
 * Makes a stand that yields whichever of four resources the player holds least of. Start clones
 * one object per resource type at the configured resource's position, sets all four to one level
 * subtype and marks them owned by this stand. It then destroys the configured object and points
 * m_GeneratedResource at the tool clone before running the base Start. Whenever the base class
 * switches or respawns the resource, the override recounts stock through ResourceManager,
 * deactivates all four clones and makes only the scarcest one active as m_GenResObject.
 */
using System.Xml.Serialization;
using System.Linq;
using UnityEngine;
using EvneNor.Bridge;

public class StandGeneral : Stand
{
	public GameObject m_ToolResPrefab;
	public GameObject m_SeedResPrefab;
	public GameObject m_WoodResPrefab;
	public GameObject m_RockResPrefab;

	private ObjectBase m_ToolGenResObject;
	private ObjectBase m_SeedGenResObject;
	private ObjectBase m_WoodGenResObject;
	private ObjectBase m_RockGenResObject;

	protected override void Start(){

		// setup all the resources
		m_ToolGenResObject = ((GameObject)Instantiate (m_ToolResPrefab, m_GeneratedResource.transform.position, Quaternion.identity)).GetComponent<ObjectBase>();
		m_SeedGenResObject = ((GameObject)Instantiate (m_SeedResPrefab, m_GeneratedResource.transform.position, Quaternion.identity)).GetComponent<ObjectBase>();
		m_WoodGenResObject = ((GameObject)Instantiate (m_WoodResPrefab, m_GeneratedResource.transform.position, Quaternion.identity)).GetComponent<ObjectBase>();
		m_RockGenResObject = ((GameObject)Instantiate (m_RockResPrefab, m_GeneratedResource.transform.position, Quaternion.identity)).GetComponent<ObjectBase>();

		//deactivate all items
		m_ToolGenResObject.gameObject.SetActive(false);
		m_SeedGenResObject.gameObject.SetActive(false);
		m_WoodGenResObject.gameObject.SetActive(false);
		m_RockGenResObject.gameObject.SetActive(false);

		// apply a "normal" frame for all of them

		m_ToolGenResObject.switchSubType("toolResStandOne", false, true);
		m_SeedGenResObject.switchSubType("seedResStandOne", false, true);
		m_WoodGenResObject.switchSubType("woodResStandOne", false, true);
		m_RockGenResObject.switchSubType("rockResStandOne", false, true);

		m_ToolGenResObject.makeAlive();
		m_SeedGenResObject.makeAlive();
		m_WoodGenResObject.makeAlive();
		m_RockGenResObject.makeAlive();

		DynamicFields m_Fields = this.GetComponent<DynamicFields> ();
		// A generalstandlevel field of 2, 3 or 4 moves all four subtypes to that level; a missing
		// field or any other value keeps the One subtypes.
		if( m_Fields != null && m_Fields.HasField("generalstandlevel") == true ) // take the standlevel from levelObject field in XML balance
		{
			int m_generalStandLevel = m_Fields.GetValue ("generalstandlevel").ToInt (0);
			if( m_generalStandLevel == 2)
			{
				m_ToolGenResObject.switchSubType("toolResStandTwo", false, true);
				m_SeedGenResObject.switchSubType("seedResStandTwo", false, true);
				m_WoodGenResObject.switchSubType("woodResStandTwo", false, true);
				m_RockGenResObject.switchSubType("rockResStandTwo", false, true);
			}
			else if( m_generalStandLevel == 3)
			{
				m_ToolGenResObject.switchSubType("toolResStandThree", false, true);
				m_SeedGenResObject.switchSubType("seedResStandThree", false, true);
				m_WoodGenResObject.switchSubType("woodResStandThree", false, true);
				m_RockGenResObject.switchSubType("rockResStandThree", false, true);
			}
			else if( m_generalStandLevel == 4)
			{
				m_ToolGenResObject.switchSubType("toolResStandFour", false, true);
				m_SeedGenResObject.switchSubType("seedResStandFour", false, true);
				m_WoodGenResObject.switchSubType("woodResStandFour", false, true);
				m_RockGenResObject.switchSubType("rockResStandFour", false, true);
			}
		}

		m_ToolGenResObject.setOwnedByStand(this);
		m_SeedGenResObject.setOwnedByStand(this);
		m_WoodGenResObject.setOwnedByStand(this);
		m_RockGenResObject.setOwnedByStand(this);

		// The configured resource is destroyed and replaced by the tool clone, so base.Start finds
		// an ObjectBase there and uses the tool as the first m_GenResObject.
		Destroy(m_GeneratedResource);

		m_GeneratedResource = m_ToolGenResObject.gameObject;
		// base.Start must run last, after the clones exist, because it reads m_GeneratedResource
		// and, for a built stand, reaches switchGeneratedResource through setLevel.
		base.Start();
	}


	protected override void switchGeneratedResource ()
	{
		ResourceManager rm = Singleton<ResourceManager>.Instance;

		int m_CurrentRessAmount;
		int currentLowestColor =  -1;
		int currentLowestColorType = -1;

		// search for lowest ressource type

		for (int i = 0; i < 4; ++i)
		{
			m_CurrentRessAmount = rm.GetResource((ResourceType)i);
			// if its the first time color is initialized
			if (currentLowestColorType == -1 || m_CurrentRessAmount < currentLowestColor) // first time or new min Values
			{
				currentLowestColorType = i;
				currentLowestColor = m_CurrentRessAmount;
			}
		}

		// disable all resources

		m_ToolGenResObject.gameObject.SetActive(false);
		m_SeedGenResObject.gameObject.SetActive(false);
		m_WoodGenResObject.gameObject.SetActive(false);
		m_RockGenResObject.gameObject.SetActive(false);

		// set the generated resource which is least available
		if (currentLowestColorType == (int)(ResourceType.TOOL)) {
			m_GenResObject = m_ToolGenResObject;
		}
		else if (currentLowestColorType == (int)(ResourceType.SEED)) {
			m_GenResObject = m_SeedGenResObject;
		}
		else if (currentLowestColorType == (int)(ResourceType.WOOD)) {
			m_GenResObject = m_WoodGenResObject;
		}
		else if (currentLowestColorType == (int)(ResourceType.ROCK)) {
			m_GenResObject = m_RockGenResObject;
		}

		m_GenResObject.gameObject.SetActive(true);
	}

	protected override void respawnResource()
	{
		//update the correct resource before spawning it
		switchGeneratedResource ();
		// The scarcest resource is checked again just before the spawn, so the choice follows
		// stock changes made during the countdown. The base then calls makeDead and plays the
		// sound for the newly chosen object.
		base.respawnResource();
	}

}
