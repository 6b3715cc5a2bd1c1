/*
 * Unlock particle effect: setting Target moves it onto an object, or hides it when given null, and
 * SetActive(true) also starts its ParticleSystem.
 */
using UnityEngine;

public class LevelUnlockParticles : MonoBehaviour
{
	Region m_CurrentRegion;

	public Region Region { 
		get{ return m_CurrentRegion;} 
		set{ m_CurrentRegion = value;} 
	}

	public GameObject Target {
		set{
			gameObject.SetActive(value != null);
			// Unity's bool conversion also treats a destroyed object as null.
			if ((bool)value)
				transform.position = value.transform.position;
		}
	}

	public void SetActive(bool value)
	{
		gameObject.SetActive(value);
		if(value)
			GetComponent<ParticleSystem>().Play();
	}
}
