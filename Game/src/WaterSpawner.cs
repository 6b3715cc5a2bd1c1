/*
 * Offers Waterguys spawn positions taken from the Dummies objects, one Waterguy per slot. It also
 * computes a random spawn delay from the balance data named by the LevelObject's SpawnType. A
 * single registered callback is relayed when a water spawn ends.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class WaterSpawner : MonoBehaviour 
{
	// --------------------------------------------------------------------------
	// public variables 
	// --------------------------------------------------------------------------
	public int WaterSpawnAmount = 1;

	// --------------------------------------------------------------------------
	// properties and getters 
	// --------------------------------------------------------------------------
	public List<GameObject> Dummies;
	
    // --------------------------------------------------------------------------
    // private variables
    // --------------------------------------------------------------------------
	private BalanceManager.ResourceData m_GeneratedResourceData;
	/// <summary>
	/// Parallel to Dummies by index, with null marking a free slot. It is sized in Awake, so
	/// Dummies must already be filled then.
	/// </summary>
	private Waterguy[] m_WaterguyReservations;

	/// <summary>
	/// Only one callback is held; registering again replaces it.
	/// </summary>
	private OnWaterSpawnEndDelegate m_OnWaterSpawnEndCallback;

	public delegate void OnWaterSpawnEndDelegate();
	



	// --------------------------------------------------------------------------
	// public methods 
	// --------------------------------------------------------------------------
	public void Awake() 
	{
		LevelObject levelObject = GetComponent<LevelObject>();
		this.m_GeneratedResourceData = BalanceManager.Instance.GetResourceById(levelObject.Balance.SpawnType);
		this.m_WaterguyReservations = new Waterguy[Dummies.Count];
	}

	public float getSpawnTime()
	{
		// MinTime and MaxTime are read as milliseconds, e.g. 1500 and 3000 give 1.5 to 3 s.
		return Convert.ToSingle(UnityEngine.Random.Range(m_GeneratedResourceData.MinTime, m_GeneratedResourceData.MaxTime)) / (1000);
	}

	public Vector3 reserveSpawnPosition(Waterguy waterguy)
	{
		// The first free slot in Dummies order is taken.
		for (int i = 0; i < Dummies.Count; i++)
		{
			if (m_WaterguyReservations[i] == null)
			{
				m_WaterguyReservations[i] = waterguy;
				return Dummies[i].transform.position;
			}
		}

		// When every slot is taken, the Waterguy keeps its own position and nothing is reserved.
		return waterguy.transform.position;
	}

	public void clearSpawnReservation(Waterguy waterguy)
	{
		// Frees every slot held by this Waterguy.
		for (int i = 0; i < Dummies.Count; i++)
		{
			if (m_WaterguyReservations[i] == waterguy)
			{
				m_WaterguyReservations[i] = null;
			}
		}
	}

    // --------------------------------------------------------------------------
    // private logic
    // --------------------------------------------------------------------------
	public void RegisterOnWaterSpawnEndDelegate(OnWaterSpawnEndDelegate callback)
	{
		m_OnWaterSpawnEndCallback = callback;
	}

	public void OnWaterSpawnEnd()
	{
		// Does nothing if no callback is registered.
		if (m_OnWaterSpawnEndCallback != null)
		{
			m_OnWaterSpawnEndCallback();
		}
	}
	
}
