/*
 * Region-map button that links back to its Region; SetExclamationMark toggles the level-number
 * object, which Region shows while any level stays incomplete.
 */
using UnityEngine;

public class RegionButton : GuiBehavior {

	[SerializeField] private GameObject m_LevelNumber;
	[SerializeField] private Region m_Region;


	public GameObject LevelNumber
	{
		get {return m_LevelNumber;}
	}

	public Region Region
	{
		get {return m_Region;}
		set {m_Region = value;}
	}

	public void SetExclamationMark(bool isVisible)
	{
		m_LevelNumber.SetActive(isVisible);
	}
	
}
