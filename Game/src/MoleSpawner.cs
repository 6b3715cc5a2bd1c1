/*
 * Drives one mole. It hands the mole its stay-time range, then repeatedly picks a random spawn
 * point and delay. Update counts down only while the level is running. When the delay runs out, it
 * shows the mole and picks the next point and delay.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class MoleSpawner : MonoBehaviour
{
	public Transform[] m_SpawnPoints;

	public Mole m_Mole;

	public Vector2 m_SpawnTimeRange;

	public Vector2 m_StayTimeRange;

	private float m_TimeToSpawn;

	private Transform m_NextSpawnPoint;

	public void Start()
	{
		m_Mole.StayTimeRange = m_StayTimeRange;
		RandomieNextSpawn();
	}

	private void Update()
	{
		if (!GameWorld.Instance.IsLevelStarted || GameWorld.Instance.IsLevelFinished)
		{
			return;
		}
		// In difficulty modes other than relaxed, moles stop appearing once the level timer reaches
		// zero.
		if (Singleton<SaveManager>.Instance.ProfileData.DifficultyMode != (int)SaveManager.DifficultyModes.RelaxedMode)
		{
			if (GameWorld.Instance.TimeLeft <= 0f)
			{
				return;
			}
		}
		m_TimeToSpawn -= Time.deltaTime;
		if (m_TimeToSpawn <= 0f)
		{
			// ShowAt moves the mole even if it is still up from the last spawn, restarting its
			// stay timer.
			m_Mole.ShowAt(m_NextSpawnPoint);
			RandomieNextSpawn();
		}
	}

	private void RandomieNextSpawn()
	{
		// The integer Random.Range excludes its maximum, so every index from 0 to Length - 1 can
		// be chosen.
		m_NextSpawnPoint = m_SpawnPoints[UnityEngine.Random.Range(0, m_SpawnPoints.Length)];
		m_TimeToSpawn = UnityEngine.Random.Range(m_SpawnTimeRange.x, m_SpawnTimeRange.y);
	}

	public void A01Hack()
	{
		// Always uses spawn point index 1, so at least two points are required; the random timer
		// is also restarted.
		m_Mole.ShowAt(m_SpawnPoints[1]);
		RandomieNextSpawn();
	}
}
