/*
 * Scrolls this renderer's material instance by adding m_Speed per second to its _Offset shader
 * property.
 */
using UnityEngine;

public class VillaClouds : MonoBehaviour {

	public float m_Speed;
	Material m_Material;

	void Awake()
	{
		m_Material  = GetComponent<Renderer>().material;
	}

	void Update()
	{
		if(m_Material == null)
		{
			return;
		}
		m_Material.SetFloat("_Offset", m_Material.GetFloat("_Offset") + m_Speed * Time.deltaTime);
	}
}
