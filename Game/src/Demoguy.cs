/*
 * Handles the end of this worker's action on an object, branching on the object's balance ID.
 * "DemoPit", "DemoTNT" and unmatched IDs finish at once through the base worker. IDs containing
 * "DemoSmall" or "DemoBig" play the blow animation, reset the object's frame and start
 * AfterActionFinished. That coroutine waits, spawns the small or big explosion prefab at the
 * object, waits again, then completes the base action, calls makeAlive on the object and plays the
 * blow sound. The object and size pass to the coroutine through fields.
 */
using System.Collections;
using UnityEngine;

public class Demoguy : Worker
{
	#region Public Members
	public Object BigExplosionPrefab;
	public Object SmallExplosionPrefab;

	#endregion

	#region Private Members
	private GameObject m_Explosion;
	private ObjectBase m_ExplodingObject;
	private bool m_isBig = false;
	#endregion

	#region Worker Overrides
	protected override void Awake()
	{
		base.Awake();

		m_HumanResourceType = HumanResourceType.Demoguy;
	}

	public override void OnActionFinished(ObjectBase obj)
	{
		string baseID = obj.ObjectLevelObject.BalanceIDBase;
		// Exact IDs are tested first, so "DemoPit" and "DemoTNT" never reach the Contains checks
		// below.
		if (baseID == "DemoPit" || baseID == "DemoTNT")
		{
			base.OnActionFinished(obj);
		}
		else if (baseID.Contains("DemoSmall"))
		{
			m_isBig = false;
			m_ExplodingObject = obj;
			StartCoroutine(AfterActionFinished());
			setAnimation("General", "Blow");
			obj.SetFrame(0);	
		}
		else if (baseID.Contains("DemoBig"))
		{
			m_isBig = true;
			m_ExplodingObject = obj;
			StartCoroutine(AfterActionFinished());
			setAnimation("General", "Blow");
			obj.SetFrame(0);
		}
		else
		{
			base.OnActionFinished(obj);
		}
	}

	public IEnumerator AfterActionFinished()
	{
		// Together with the later 0.2 s wait, the base action completes about one second after the
		// blow starts.
		yield return new WaitForSeconds(0.8f);
		if (m_isBig)
		{
			if (BigExplosionPrefab != null)
			{
				m_Explosion = Instantiate(BigExplosionPrefab) as GameObject;
			}
		}
		else
		{
			if (SmallExplosionPrefab != null)
			{
				m_Explosion = Instantiate(SmallExplosionPrefab) as GameObject;
			}
		}
		m_Explosion.transform.position = m_ExplodingObject.transform.position;

		yield return new WaitForSeconds(0.2f);

		base.OnActionFinished(m_ExplodingObject);
		m_ExplodingObject.makeAlive();
		Singleton<AudioManager>.Instance.PlayFX("g_tnt_blow", m_ExplodingObject.transform);
	}
	#endregion
}
