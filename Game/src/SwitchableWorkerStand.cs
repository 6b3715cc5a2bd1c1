/*
 * Runs a stand whose resident worker type the player can switch. Start puts the assigned prefabs
 * into parallel prefab and type lists, builds one wheel icon per entry, and lays the icons out in
 * either the unbuilt or the built layout. A click opens the choice menu, and the choice arrives in
 * BuildByChoice. While m_SwitchingHour is set, each choice spawns a new creature through
 * SpawnCreature. ChangeWorkers, or Update polling, swaps that creature in once the current worker
 * is home. m_switchCurWorkerId indexes both lists and the icon rotation, and Save and Load persist
 * it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class SwitchableWorkerStand : Creaturestand
{
	public GameObject m_WorkerPrefab;
	public GameObject m_WaterguyPrefab;
	public GameObject m_InsectguyPrefab;
	public GameObject m_SecurityPrefab;
	public GameObject m_AnimalHunterPrefab;
	public GameObject m_GhostHunterPrefab;
	public GameObject m_SwitchWheelA;
	public GameObject m_SwitchWheelB;
	public GameObject m_SwitchWheelAnim;
	public GameObject m_SwitchIcon;
	/// <summary>
	/// Parallel lists filled in Start: the prefab at each index spawns the creature type at the
	/// same index, and m_switchCurWorkerId indexes both.
	/// </summary>
	List<UnityEngine.GameObject> m_PrefabList = new List<UnityEngine.GameObject>();
	List<HumanResourceType> m_TypesList = new List<HumanResourceType>();
	/// <summary>
	/// Start offsets into the position tables, chosen by m_AvailableLevels - 2. Each icon then
	/// reads an x, y pair from there. For 3 prefabs the start is 4, so the icons read pairs 4-5,
	/// 6-7 and 8-9.
	/// </summary>
	int[] m_IconIdx = new int[] { 0 , 4 , 10 };
	/// <summary>
	/// Read in x, y pairs: the dead table while m_FrameAssist.Frame is 0, the live table otherwise.
	/// Start converts each pair into a local position.
	/// </summary>
	int[] m_IconDeadPositions = new int[] { 11 , 74 , 33 , 73 , 15 , 64 , 34 , 71 , 15 , 84 , 20 , 60 , 34 , 70 , 22 , 86 , 09 , 73 } ;
	int[] m_IconLivePositions = new int[] { 31 , 61 , 31 , 80 , 32 , 60 , 42 , 78 , 22 , 75 , 32 , 58 , 44 , 72 , 30 , 82 , 19 , 69 } ;
	/// <summary>
	/// One-based index of the worker type a stand gets when it starts already built; Start
	/// subtracts one.
	/// </summary>
	public int m_SwitchStandInitType = 1 ;
	int m_switchCurWorkerId ;
	/// <summary>
	/// Icon frame code for each list index, set from the prefab name in Start; switchIcons reads it
	/// to show the rotated selection.
	/// </summary>
	int[] m_AvailableWorkers ;
	int m_AvailableLevels ;
	bool m_bIsReserved ;
	bool m_SwitchingHour ;
	bool m_SwitchingStarted ;
	/// <summary>
	/// Set once a spawned worker has replaced or been merged with the current one; Update stops
	/// polling while it is true.
	/// </summary>
	bool m_ChangingDone ;
	CreatureBase m_CurrentWorker ;
	/// <summary>
	/// Most recently spawned creature, held with BlockActions set until ChangeWorkers promotes it
	/// to m_CurrentWorker.
	/// </summary>
	CreatureBase m_NewWorker ;
	GameObject[] m_Icons ;
	Vector3[] m_IconsInitPositions ;
	WaterSpawner m_WaterSpawner ;

	/// <summary>
	/// Reports -1 until switching is enabled, whatever m_switchCurWorkerId holds.
	/// </summary>
	public int SwitchCurWorkerId { get { if ( m_SwitchingHour ) { return m_switchCurWorkerId ; } return - 1 ; } }
	public int [] AvailableWorkers { get { return m_AvailableWorkers ; } }
	public int AvailableLevels { get { return m_AvailableLevels ; } }
	public bool Reserved { get { return m_bIsReserved ; } set { m_bIsReserved = value ; } }

	protected override void Start ()
	{
		m_maxLevel = 1 ;
		m_SwitchingHour = false ;
		m_switchCurWorkerId = - 1 ;
		m_inhabitants = new List<CreatureBase>() ;
		m_HomeObject = GetComponent<HomeObject>() ;
		float extent = Renderer.bounds.extents.y ; // y-axis extent of the renderer
		// Sorting order is the negated height of the sort point, so objects lower on screen get a
		// higher order; the wheel parts sit one step above the stand.
		int sortPointY = -(int)(transform.position.y-m_LevelObject.SortPoint.y*extent) ; // Depth sort point is static for the current object.
		m_SwitchWheelA.GetComponent<Renderer>().sortingOrder = sortPointY + 1 ; // Set higher sorting order for the stand elements.
		m_SwitchWheelAnim.GetComponent<Renderer>().sortingOrder = sortPointY + 1 ;
		m_SwitchWheelB.GetComponent<Renderer>().sortingOrder = sortPointY + 1 ;
		// Add GameObject if it is available
		if ( ( m_WorkerPrefab != null ) ) { m_PrefabList.Add ( m_WorkerPrefab ) ; m_TypesList.Add ( HumanResourceType.Worker ) ; }
		// Only assigned prefabs get an index, in this fixed order, so index 1 is the second
		// assigned prefab; OnActionFinish falls back to that index.
		if ( ( m_WaterguyPrefab != null ) ) { m_PrefabList.Add ( m_WaterguyPrefab ) ; m_TypesList.Add ( HumanResourceType.Waterguy ) ; }
		if ( ( m_InsectguyPrefab != null ) ) { m_PrefabList.Add ( m_InsectguyPrefab ) ; m_TypesList.Add ( HumanResourceType.InsectGuy ) ; }
		if ( ( m_SecurityPrefab != null ) ) { m_PrefabList.Add ( m_SecurityPrefab ) ; m_TypesList.Add ( HumanResourceType.Securityguard ) ; }
		if ( ( m_AnimalHunterPrefab != null ) ) { m_PrefabList.Add ( m_AnimalHunterPrefab ) ; m_TypesList.Add ( HumanResourceType.Animalhunter ) ; }
		if ( ( m_GhostHunterPrefab != null ) ) { m_PrefabList.Add ( m_GhostHunterPrefab ) ; m_TypesList.Add ( HumanResourceType.Ghosthunter ) ; }
		m_AvailableLevels = m_PrefabList.Count ; // Count of spawns
		if ( m_AvailableLevels != 0 ) // If we have some spawns
		{
			if ( m_AvailableLevels > 4 ) /* we have more than 4 spawns: error in m_IconIdx array*/
			{
				Debug.LogError ( "SwitchWorkerStand error: 5 or more switchtypes" ) ;
			}
			// Three arrays sized to the count, one slot per available type, kept aligned with
			// m_PrefabList.
			m_Icons = new GameObject [ m_AvailableLevels ] ;
			m_IconsInitPositions = new Vector3 [ m_AvailableLevels ] ;
			m_AvailableWorkers = new int [ m_AvailableLevels ] ;
			int initPointY ;
			initPointY = m_IconIdx [ m_AvailableLevels - 2 ] ; // IconIndex
			// The wheel sprite frame follows the count: 2 types use frame 0, 3 use frame 1.
			m_SwitchWheelA.GetComponent<FrameAssist>().Frame = m_AvailableLevels - 2 ;
			m_SwitchWheelB.GetComponent<FrameAssist>().Frame = m_AvailableLevels - 2 ;
			for ( int i = 0 ; i < m_AvailableLevels ; i ++ )
			{
				// The icon already in the scene serves as slot 0; other slots are clones parented
				// to the stand with unit scale.
				if ( i == 0 )
				{
					m_Icons [ 0 ] = m_SwitchIcon ;
				}
				else
				{
					m_Icons[i] = Instantiate ( m_SwitchIcon , gameObject.transform.position , Quaternion.identity ) as GameObject ; // Create copy of a m_SwitchIcon
					m_Icons [ i ].transform.parent = gameObject.transform ; // Set it as a child of a Switch Stand
					m_Icons [ i ].transform.localScale = new Vector3 ( 1 , 1 , 1 ) ;
				}
				// Set its type
				string CurPrefab = m_PrefabList [ i ].name.ToLower (  ) ;
				// The type is read from the lowercased prefab name, and the first match wins. The
				// same code goes into both the icon frame and m_AvailableWorkers. A name that
				// matches none leaves the icon frame unchanged and the entry at 0.
				if ( CurPrefab.Contains ( "worker" ) ) { m_Icons [ i ].GetComponent<FrameAssist>().Frame = 0 ; m_AvailableWorkers [ i ] = 0 ; }
				else if ( CurPrefab.Contains ( "water" ) ) { m_Icons [ i ].GetComponent<FrameAssist>().Frame = 1 ; m_AvailableWorkers [ i ] = 1 ; }
				else if ( CurPrefab.Contains ( "insect" ) ) { m_Icons [ i ].GetComponent<FrameAssist>().Frame = 5 ; m_AvailableWorkers [ i ] = 5 ; }
				else if ( CurPrefab.Contains ( "security" ) ) { m_Icons [ i ].GetComponent<FrameAssist>().Frame = 4 ; m_AvailableWorkers [ i ] = 4 ; }
				else if ( CurPrefab.Contains ( "animal" ) ) { m_Icons [ i ].GetComponent<FrameAssist>().Frame = 2 ; m_AvailableWorkers [ i ] = 2 ; }
				else if ( CurPrefab.Contains ( "ghost" ) ) { m_Icons [ i ].GetComponent<FrameAssist>().Frame = 3 ; m_AvailableWorkers [ i ] = 3 ; }
				// Table values become local positions as x - 54 and 54 - y; for example, the live
				// pair 32, 60 gives (-22, -6).
				if ( m_FrameAssist.Frame == 0 )
				{
					m_Icons [ i ].transform.localPosition = new Vector3 ( m_IconDeadPositions [ initPointY ] - 54 , - m_IconDeadPositions [ initPointY + 1 ] + 54 , transform.position.z ) ;
				}
				else
				{
					m_Icons [ i ].transform.localPosition = new Vector3 ( m_IconLivePositions [ initPointY ] - 54 , - m_IconLivePositions [ initPointY + 1 ] + 54 , transform.position.z ) ;
				}
				m_Icons [ i ].SetActive ( true ) ; // Set Active icons that we have generators for
				m_Icons [ i ].GetComponent<Renderer>().sortingOrder = sortPointY + 2 ; /* we need higher order because it is a separate object*/
				m_IconsInitPositions [ i ] = m_Icons [ i ].transform.localPosition ; // Save default local position for the m_Icons array.
				initPointY += 2 ;
			}
		}
		else
		{
			Debug.LogError ( "SwitchWorkerStand error: no switchtypes value set" ) ;
		}
		// A stand starting at frame 0 shows wheel A and waits to be built. Otherwise it starts
		// switchable, takes its initial type from m_SwitchStandInitType and spawns that worker at
		// once.
		if ( m_FrameAssist.Frame == 0 )
		{
			m_SwitchWheelA.SetActive ( true ) ;
		}
		else
		{
			m_SwitchWheelB.SetActive ( true ) ;
			m_SwitchingHour = true ;
			m_switchCurWorkerId = m_SwitchStandInitType - 1 ;
			switchIcons ( false ) ;
			SpawnCreature ( true ) ;
		}
		// Ties water-spawn completion to OnWaterSpawnEnd, which clears Reserved.
		m_WaterSpawner = GetComponent<WaterSpawner>() ;
		WaterSpawner.OnWaterSpawnEndDelegate funcDel = OnWaterSpawnEnd ;
		m_WaterSpawner.RegisterOnWaterSpawnEndDelegate ( funcDel ) ;
		Reserved = false ;
		base.Start (  ) ;
	}

	override protected void Update ()
	{
		// Polls every frame until a pending change completes. A current worker that is away is
		// told to return after its action, and the swap happens on the first frame it is home. A
		// water guy also counts as home while spawning water.
		if ( m_inhabitants.Count > 0 && ! m_ChangingDone )
		{
			bool isAtHome = true ;
			if ( m_CurrentWorker.CreatureType == HumanResourceType.Waterguy )
			{
				Waterguy pWaterguy = ( (CreatureBase)m_CurrentWorker ) as Waterguy ;
				isAtHome = pWaterguy.IsAtHomeOrSpawnWater ;
			}
			else
			{
				isAtHome = m_CurrentWorker.IsAtHome ;
			}
			if ( ! isAtHome )
			{
				m_CurrentWorker.GoHomeAfterAction = true ;
			}
			else
			{
				ChangeWorkers (  ) ;
			}
		}
		base.Update (  ) ;
	}

	override public void Save ( StateContext ctx )
	{
		base.Save ( ctx ) ;
		// Stores -1 before the stand is built, so Load does not restore the switching layout.
		if ( m_SwitchingHour ) { ctx [ "choice" ] = m_switchCurWorkerId ; }
		else { ctx [ "choice" ] = - 1 ; }
	}

	override public void Load ( StateContext ctx )
	{
		m_switchCurWorkerId = Convert.ToInt32 ( ctx [ "choice" ] ) ;
		// A non-negative choice means the stand was built, so the live icon layout and wheel B are
		// restored before the base state loads.
		if ( m_switchCurWorkerId >= 0 ) { OnActionFinishInternal (  ) ; }
		base.Load ( ctx ) ;
	}

	public override bool isDead () { return ! m_IsAttacked ; }

	protected override void OnCreatureHomeArrived ( CreatureBase creature ) // Raised when a human has arrived at home
	{
		// While OnActionFinish is pending through Invoke, arrivals go to the base handling.
		// Otherwise only the current water guy is handled here, and any other arrival is ignored.
		if ( ! IsInvoking ( "OnActionFinish" ) ) // OnActionFinish happens after changing workers
		{
			if ( ! m_SwitchingStarted && creature.CreatureType == HumanResourceType.Waterguy && ( m_CurrentWorker != null ) && creature == m_CurrentWorker )
			{
				Waterguy pWaterguy = ( (CreatureBase)creature ) as Waterguy ;
				// Below the spawner's amount, the water guy restarts production; at or above it,
				// it takes its next job.
				if ( pWaterguy.GetWater (  ) < m_WaterSpawner.WaterSpawnAmount ) // Then restart the spawn with a new timer
				{
					pWaterguy.restartSpawn ( m_WaterSpawner ) ;
				}
				else // else pick up the next job
				{
					pWaterguy.readyForNextAction (  ) ;
				}
			}
		}
		else
		{
			base.OnCreatureHomeArrived ( creature ) ;
		}
	}

	protected override void OnActionFinish () // Raised after ObjectLevelObject.Wait is up
	{
		// With no choice stored, index 1 of the lists is used, which is the second assigned
		// prefab.
		if ( m_switchCurWorkerId < 0 ) { m_switchCurWorkerId = 1 ; }
		// Type and prefab are set before the base call so that it works with the chosen worker.
		m_WorkerType = m_TypesList [ m_switchCurWorkerId ] ;
		m_spawnPrefab = m_PrefabList [ m_switchCurWorkerId ] ;
		base.OnActionFinish (  ) ;
		SaveData saveData = Singleton<SaveManager>.Instance.ProfileData ;
		saveData.TrophyData.TrophyWorkerStandCount ++ ;
		SocialManager socialManager = Singleton<SocialManager>.Instance ;
		if ( Singleton<SocialManager>.Instance.IsProgressive )
		{
			float currentValue = saveData.TrophyData.TrophyWorkerStandCount ;
			BalanceManager.TrophyData pTrophy = Singleton<BalanceManager>.Instance.GetTrophyByRealId ( "trophyRealWorkerStand" ) ;
			float targetValue = pTrophy.TrophyForGold ;
			// Progress is a percentage of the gold target, clamped to 0-100; 5 stands against a
			// target of 25 report 20.
			float progressValue = Mathf.Clamp ( currentValue / targetValue * 100.0F , 0.0F , 100.0F ) ;
			socialManager.ReportAchievement ( "trophyRealWorkerStand" , progressValue ) ;
		}
		// Trophy tiers unlock only when the count is exactly 1, 10 or 25; at 25, non-progressive
		// achievements are reported complete in one step.
		switch ( saveData.TrophyData.TrophyWorkerStandCount )
		{
			case 1 : { saveData.UnlockTrophy ( "trophyRealWorkerStand" , 1 ) ; break ; }
			case 10 : { saveData.UnlockTrophy ( "trophyRealWorkerStand" , 2 ) ; break ; }
			case 25 :
			{
				if ( ! Singleton<SocialManager>.Instance.IsProgressive ) { socialManager.ReportAchievement ( "trophyRealWorkerStand" , 100 ) ; }
				saveData.UnlockTrophy ( "trophyRealWorkerStand" , 3 ) ;
				break ;
			}
		}
		OnActionFinishInternal (  ) ; // Switch back to normal mode
	}

	protected void OnActionFinishInternal (  )
	{
		// Same start offset as in Start, but always the live table, so every icon moves to its
		// built position.
		int initPointY = m_IconIdx [ m_AvailableLevels - 2 ] ;
		for ( int i = 0 ; i < m_Icons.Length ; i ++ )
		{
			m_Icons [ i ].transform.localPosition = new Vector3 ( m_IconLivePositions [ initPointY ] - 54 , - m_IconLivePositions [ initPointY + 1 ] + 54 , transform.position.z ) ;
			initPointY += 2 ;
		}
		switchIcons ( false ) ;
		m_SwitchingHour = true ;
		m_SwitchWheelA.SetActive ( false ) ;
		m_SwitchWheelB.SetActive( true ) ;
	}

	protected override void setLevel ( int level , bool init )
	{
		// Dropping to level 0 restores the unbuilt look: wheel A, icons at the positions saved in
		// Start, and switching off.
		if ( level == 0 && level < m_level ) // unbuild
		{
			m_SwitchWheelA.SetActive ( true ) ; // change inside icons
			m_SwitchWheelB.SetActive ( false ) ; // hide live icons
			for ( int i = 0 ; i < m_Icons.Length ; i ++ )
			{
				m_Icons [ i ].transform.localPosition = m_IconsInitPositions [ i ] ;
			}
			m_SwitchingHour = false ;
			switchIcons ( false ) ;
		}
		else if ( level > 0 ) // build up
		{
			m_AllowActionWhenNotReachable = true ;
			GameWorld.Instance.TrophySwitchesBuilt ++ ; // Count up built switches
		}
		base.setLevel ( level , init ) ;
		if ( level > 0 )
		{
			// The next balance ID is the original ID with level + 1 appended, e.g. level 1 yields
			// the ID followed by 2; Start sets m_maxLevel to 1.
			if ( m_level < m_maxLevel )
			{
				switchSubType ( m_originalBalanceID + ( level + 1 ).ToString (  ) , false , false ) ;
			}
			else
			{
				m_CreaturesArrived = 0 ; // Reset the creature counter if all actions finished.
				m_CreaturesSent = 0 ; // Reset the creature counter if all actions finished.
			}
			Utils.SetVisible ( m_BuildIcon , false ) ;
		}
		else
		{
			Utils.SetVisible ( m_BuildIcon , true ) ;
		}
	}

	/// <summary>
	/// Rotates the icon frames so that slot i shows entry (i + m_switchCurWorkerId), wrapped by the
	/// count. With 3 types and choice 2, the slots show entries 2, 0, 1. With hide set, the icons
	/// are also deactivated until endSwitchSpin shows them.
	/// </summary>
	void switchIcons ( bool hide = false ) // Switch icons
	{
		int newValue = 0 ;
		for ( int i = 0 ; i < m_Icons.Length ; i ++ )
		{
			if ( hide == true ) { m_Icons [ i ].gameObject.SetActive ( false ) ; }
			newValue = i + m_switchCurWorkerId ;
			if ( newValue >= m_AvailableLevels ) { newValue -= m_AvailableLevels ; }
			m_Icons [ i ].GetComponent<FrameAssist>().Frame = m_AvailableWorkers [ newValue ] ;
		}
	}

	/// <summary>
	/// Swaps wheel B for the spin animation, hides the icons while their frames rotate, and spawns
	/// the newly chosen worker right away.
	/// </summary>
	void doTheWheelSwitch () // Make switch animation
	{
		m_SwitchWheelB.gameObject.SetActive ( false ) ;
		m_SwitchWheelAnim.gameObject.SetActive ( true ) ;
		switchIcons ( true ) ;
		m_SwitchingStarted = true ;
		SpawnCreature ( true ) ;
		// Restarting the timer means switches made within 0.5 seconds of each other end the spin
		// once, half a second after the last.
		if ( IsInvoking ( "endSwitchSpin" ) ) { CancelInvoke ( "endSwitchSpin" ) ; }
		Invoke( "endSwitchSpin" , 0.5F ) ;
	}

	void endSwitchSpin ()
	{
		m_SwitchWheelB.gameObject.SetActive ( true ) ;
		m_SwitchWheelAnim.gameObject.SetActive ( false ) ;
		for ( int i = 0 ; i < m_Icons.Length ; i ++ ) { m_Icons [ i ].gameObject.SetActive ( true ) ; }
	}

	/// <summary>
	/// Menu choices arrive one-based. Before the stand is built, a choice only schedules the build.
	/// Afterwards it switches worker at once, and getObjectCosts returns zeros while switching.
	/// </summary>
	public void BuildByChoice ( int level ) // user actions
	{
		// move to zero based type
		level -- ;
		int newType = level ;
		m_switchCurWorkerId = newType ;
		if ( m_SwitchingHour ) // Turn worker
		{
			doTheWheelSwitch (  ) ;
			Singleton<AudioManager>.Instance.PlayFX ( "g_stand_switchable_switch" , transform , 1 ) ; // switchable switched
			// each 10, 100, 200 achievements
			SaveData saveData = Singleton<SaveManager>.Instance.ProfileData ;
			saveData.TrophyData.TrophySwitcherCount ++ ;
			Singleton<SocialManager>.Instance.ReportAchievement( "trophyRealSwitches" , 1 ) ;
			// Switch trophies unlock only when the count is exactly 10, 100 or 200.
			switch ( saveData.TrophyData.TrophySwitcherCount )
			{
				case 10 : { saveData.UnlockTrophy ( "trophyRealSwitches" , 1 ) ; break ; } // trophyRealSwitches1
				case 100 : { saveData.UnlockTrophy ( "trophyRealSwitches" , 2 ) ; break ; } // trophyRealSwitches2
				case 200 : { saveData.UnlockTrophy ( "trophyRealSwitches" , 3 ) ; break ; } // trophyRealSwitches3
			}
			GameWorld.Instance.TrophySwitchesMade = true ;
		}
		else
		{
			// base.scheduleAction is called directly because this class's own override only opens
			// the choice menu.
			base.scheduleAction (  ) ; // else build stand
		}
	}

	protected override void ShowInactiveChoiceMenu () { IngameMenu.Instance.ChoiceMenu.Show ( this , false ) ; }

	/// <summary>
	/// Clicking the stand opens the active choice menu instead of acting; the choice comes back
	/// through BuildByChoice.
	/// </summary>
	protected override void scheduleAction ()
	{
		ChoiceMenu choiceMenu = IngameMenu.Instance.ChoiceMenu ;
		choiceMenu.Show ( this , true ) ;
	}

	protected override void SpawnCreature ( bool init = false )
	{
		m_WorkerType = m_TypesList [ m_switchCurWorkerId ] ;
		m_spawnPrefab = m_PrefabList [ m_switchCurWorkerId ] ; // set worker and prefab for new spawns
		m_SwitchingStarted = false ;
		m_ChangingDone = false ;
		// If an earlier spawned worker is still blocked and is not the current one, a new switch
		// came before the last change finished. That pending worker is dropped before the new
		// spawn.
		if ( m_NewWorker != null )
		{
			if ( m_NewWorker.BlockActions && m_NewWorker.GetInstanceID() != m_CurrentWorker.GetInstanceID() )
			{
				Singleton<ResourceManager>.Instance.SubtractHumanResources ( m_NewWorker ) ;
				Singleton<ChainManager>.Instance.UpdateChainListAfterRemove (  ) ;
				haltWaterSpawn (  ) ;
				RemoveCreature ( m_NewWorker ) ;
			}
		}
		base.SpawnCreature ( init ) ;
		// The creature base.SpawnCreature just added is the last inhabitant; it stays blocked
		// until ChangeWorkers promotes it.
		m_NewWorker = m_inhabitants [ m_inhabitants.Count - 1 ] ;
		m_NewWorker.BlockActions = true ;
		ChangeWorkers (  ) ;
	}

	/// <summary>
	/// Takes a creature fully out of play: removes it from m_inhabitants, makes its field
	/// reachable, cancels its invokes, and drops it from the resource pool and chains. It is then
	/// deactivated and destroyed along with its component.
	/// </summary>
	protected override void RemoveCreature ( CreatureBase creature )
	{
		m_SwitchingStarted = false ;
		m_inhabitants.Remove ( creature ) ;
		creature.ParentField.makeReachable ( null ) ;
		creature.CancelInvoke (  ) ;
		Singleton<ResourceManager>.Instance.SubtractHumanResources ( creature ) ;
		Singleton<ChainManager>.Instance.UpdateChainListAfterRemove (  ) ;
		creature.gameObject.SetActive ( false ) ;
		Destroy ( creature.gameObject ) ;
		Destroy ( creature ) ;
	}

	void ChangeWorkers (  )
	{
		bool atHome = true ;
		// No current worker means this is the first spawn, which is promoted at once.
		if ( m_CurrentWorker == null )
		{
			ChangeWorkersInternal (  ) ;
		}
		else if ( m_CurrentWorker.CreatureType == m_NewWorker.CreatureType )
		{
			// A switch to the same type keeps the current worker. It is unblocked, returned to the
			// resource pool and given a chained task if idle, and the duplicate is taken out of
			// the pool.
			m_SwitchingStarted = false ;
			m_CurrentWorker.BlockActions = false ;
			m_CurrentWorker.GoHomeAfterAction = false ;
			Singleton<ResourceManager>.Instance.AddHumanResource ( m_CurrentWorker.CreatureType , m_CurrentWorker ) ;
			if ( ! m_CurrentWorker.Busy ) { Singleton<ChainManager>.Instance.startNextChainedTask ( m_CurrentWorker ) ; }
			Singleton<ResourceManager>.Instance.SubtractHumanResources ( m_NewWorker );
			m_ChangingDone = true ;
		}
		else
		{
			if ( m_CurrentWorker.CreatureType != HumanResourceType.Waterguy )
			{
				atHome = m_CurrentWorker.IsAtHome ;
			}
			else
			{
				Waterguy pWaterguy = ( (CreatureBase)m_CurrentWorker ) as Waterguy ;
				atHome = pWaterguy.IsAtHomeOrSpawnWater ;
			}
			// A worker away from home is only taken out of the resource pool here; Update finishes
			// the swap once it is home.
			if ( atHome )
			{
				ChangeWorkersInternal (  ) ;
			}
			else
			{
				Singleton<ResourceManager>.Instance.SubtractHumanResources ( m_CurrentWorker ) ;
				Singleton<ChainManager>.Instance.UpdateChainListAfterRemove (  ) ;
			}
		}
	}

	void ChangeWorkersInternal ()
	{
		// The old worker's water production is halted before it is destroyed.
		if ( m_CurrentWorker != null )
		{
			haltWaterSpawn (  ) ;
			RemoveCreature ( m_CurrentWorker ) ;
		}
		m_CurrentWorker = m_NewWorker ;
		m_CurrentWorker.BlockActions = false ;
		if ( m_CurrentWorker.CreatureType == HumanResourceType.Waterguy ) // Start Water production for Water Guy
		{
			Waterguy pWaterguy = ( (CreatureBase)m_CurrentWorker ) as Waterguy ;
			pWaterguy.restartSpawn ( m_WaterSpawner ) ;
		}
		StartCoroutine ( chainNextFrame ( m_CurrentWorker ) ) ;
		m_ChangingDone = true ;
	}

	IEnumerator chainNextFrame ( CreatureBase creature ) // chain tasks on next frame to allow for cubes removal
	{
		yield return null ;
		// A creature that is busy after the frame is left alone.
		if ( ! creature.Busy ) { Singleton<ChainManager>.Instance.startNextChainedTask ( creature ) ; }
	}

	public override int [] getObjectCosts ()
	{
		if ( m_SwitchingHour ) // Switching is free for now
		{
			// A new int array is all zeros; special costs use a six-entry zero array the same way.
			return new int [ 5 ] ;
		}
		return base.getObjectCosts (  ) ;
	}

	public override int [] getObjectSpecialCosts ()
	{
		if ( m_SwitchingHour ) // Switching is free for now
		{
			return new int [ 6 ] ;
		}
		return base.getObjectSpecialCosts (  ) ;
	}

	protected override IEnumerator startGlowEvent ()
	{
		// A running glow is removed first and restarted after a short wait, so tweens do not
		// stack. The stand, wheel A and each icon glow together, and the glow ends after four glow
		// periods.
		if ( IsGlowEvent )
		{
			removeGlowEvent (  ) ;
			yield return new WaitForSeconds ( 0.01F ) ;
		}
		IsGlowEvent = true ;
		LeanTween.color ( gameObject , ( Color ) GLOW_PARAMS [ "color" ] , ( float ) GLOW_PARAMS [ "time" ] ).setLoopType ( ( LeanTweenType ) ( int ) GLOW_PARAMS [ "looptype" ] ) ;
		LeanTween.color ( m_SwitchWheelA.gameObject , ( Color ) GLOW_PARAMS [ "color" ] , ( float ) GLOW_PARAMS [ "time" ] ).setLoopType ( ( LeanTweenType ) ( int ) GLOW_PARAMS [ "looptype" ] ) ;
		for ( int i = 0 ; i < m_Icons.Length ; i ++ )
		{
			LeanTween.color ( m_Icons [ i ].gameObject , ( Color ) GLOW_PARAMS [ "color" ] , ( float ) GLOW_PARAMS [ "time" ] ).setLoopType ( ( LeanTweenType ) ( int ) GLOW_PARAMS [ "looptype" ] ) ;
		}
		Invoke ( "removeGlowEvent" , 4 * GLOW_TIME ) ;
	}

	protected override void removeGlowEvent ()
	{
		// Besides the base cleanup, stops the tweens on wheel A and each icon and resets their
		// colour to white.
		base.removeGlowEvent () ;
		LeanTween.cancel ( m_SwitchWheelA ) ;
		m_SwitchWheelA.GetComponent<SpriteRenderer>().color = Color.white ;
		for ( int i = 0 ; i < m_Icons.Length ; i ++ )
		{
			LeanTween.cancel ( m_Icons [ i ] ) ;
			m_Icons [ i ].GetComponent<SpriteRenderer>().color = Color.white ;
		}
	}

	public override void BeforeDamageMe ()
	{
		ChoiceMenu pChoiceMenu = IngameMenu.Instance.ChoiceMenu ;
		// Closes the choice menu only when it is open for this stand.
		if ( pChoiceMenu.Target == this ) { pChoiceMenu.Hide (  ) ; }
	}

	/// <summary>
	/// Builds fully transparent clones of the icons in their live layout, plus one of wheel B, for
	/// fading. The live layout is applied only long enough to clone, then each icon's frame and
	/// position are put back. The stand is left showing wheel A.
	/// </summary>
	public List<GameObject> GetObjectsForFading ()
	{
		List<GameObject> result = new List<GameObject>() ;
		int[] start_frame = new int[m_Icons.Length] ;
		Vector3[] start_position = new Vector3[m_Icons.Length] ;
		for ( int i = 0 ; i < m_Icons.Length ; i ++ )
		{
			start_frame [ i ] = m_Icons [ i ].GetComponent<FrameAssist>().Frame ;
			start_position [ i ] = m_Icons [ i ].transform.position ;
		}
		OnActionFinishInternal (  ) ;
		for ( int i = 0 ; i < m_Icons.Length ; i ++ )
		{
			GameObject clonedIcon = Instantiate ( m_Icons [ i ] , m_Icons [ i ].transform.position , m_Icons [ i ].transform.rotation ) as GameObject ; // Create copy of an icon
			clonedIcon.GetComponent<SpriteRenderer>().color = new Color ( 1 , 1 , 1 , 0 ) ;
			result.Add ( clonedIcon ) ;
		}
		for ( int i = 0 ; i < m_Icons.Length ; i ++ )
		{
			m_Icons [ i ].GetComponent<FrameAssist>().Frame = start_frame [ i ] ;
			m_Icons [ i ].transform.position = start_position [ i ] ;
		}
		GameObject clonedA = Instantiate ( m_SwitchWheelB , m_SwitchWheelB.transform.position , m_SwitchWheelB.transform.rotation ) as GameObject ; // Create copy of a m_SwitchWheelB
		clonedA.GetComponent<SpriteRenderer>().color = new Color ( 1 , 1 , 1 , 0 ) ;
		result.Add ( clonedA ) ;
		m_SwitchWheelA.SetActive ( true ) ;
		m_SwitchWheelB.SetActive ( false ) ;
		return result ;
	}

	void OnWaterSpawnEnd () { Reserved = false ; }

	void haltWaterSpawn ()
	{
		if ( m_CurrentWorker.CreatureType == HumanResourceType.Waterguy ) // Stop Water production for Water Guy
		{
			Waterguy pWaterguy = ( (CreatureBase)m_CurrentWorker ) as Waterguy ;
			// Only a water guy with a pending respawn is stopped and sent home; other workers are
			// left as they are.
			if ( pWaterguy.IsInvoking ( "respawn" ) )
			{
				pWaterguy.CancelInvoke ( "respawn" ) ;
				pWaterguy.haltWaterSpawn (  ) ;
				pWaterguy.GotoHome (  ) ;
			}
		}
	}

	public override void OnFixAllButtonPressed ()
	{
		// Only a dead, unbuilt stand is handled. It awards the score plus extra score when the sum
		// is nonzero, then finishes as if built.
		if ( isDead (  ) && m_level == 0 )
		{
			int score = ObjectLevelObject.Balance.Score ;
			score += ObjectLevelObject.Balance.ScoreExtra ;
			if ( score != 0 ) { GameWorld.Instance.addToScore ( score ) ; }
			OnActionFinish (  ) ;
		}
	}
}
