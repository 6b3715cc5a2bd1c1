/*
 * Runs a rock obstacle cleared in two parts, each a child TheRockObstacleFake that receives the
 * actual work. A click checks busy state, resources and reachability. It then hands the action to
 * one reachable part, chosen by shortest path when both are reachable. Each part reports back
 * through onSwitchDestroyType, which shows the half-broken sprite, or, once both parts are gone,
 * finishes the rock and fades it out. Dead stays true while the rock accepts clicks and is cleared
 * while a part is being worked on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TheRock : Obstacle
{
	public bool Dead { get { return m_dead ; } set { m_dead = value ; } }
	TheRockObstacleFake [ ] m_Fakes ;
	bool m_LeftPartDestroyed ;
	bool m_RightPartDestroyed ;
	/// <summary>
	/// Starts true so the rock accepts clicks; isDead reports it directly.
	/// </summary>
	bool m_dead = true ;
	ParticleSystem [ ] m_Particles ;

	protected override void Start ()
	{
		base.Start (  ) ;
		m_Fakes = GetComponentsInChildren<TheRockObstacleFake>(  ) ;
		m_Particles = GetComponentsInChildren<ParticleSystem>(  ) ;
	}

	public override void OnSortedMouseEnter ()
	{
		// The rock counts as reachable when at least one of its parts is.
		if ( ! Dead ) { return ; }
		List<TheRockObstacleFake> reachableFakes = new List<TheRockObstacleFake>() ;
		foreach ( TheRockObstacleFake fake in m_Fakes )
		{
			if ( fake.ParentField.IsReachable ) { reachableFakes.Add ( fake ) ; }
		}
		if ( reachableFakes.Count > 0 ) { ParentField.IsReachable = true ; }
		else { ParentField.IsReachable = false ; }
		base.OnSortedMouseEnter (  ) ;
	}

	public override void OnSortedMouseUp ()
	{
		if ( ! Dead ) { return ; }
		CostTooltip costTooltip = IngameMenu.Instance.CostTooltip ;
		costTooltip.Target = null ;
		IngameMenu.Instance.Indicator.Target = null ;
		if ( GameWorld.Instance.IsLevelFinished ) { return ; }
		if ( GameWorld.Instance.ThiefMode )
		{
			if ( GameWorld.Instance.ThiefModeWorker.ThiefModeEscaping || GameWorld.Instance.ThiefModeWorker.Busy )
			{
				IngameMenu.Instance.showSubtitle ( IngameSubtitles.SubtitleType.Busy ) ;
				return ;
			}
		}
		// A chained part ends the click here.
		foreach ( TheRockObstacleFake fake in m_Fakes )
		{
			if ( fake.Chained ) { return ; }
			if ( fake.ParentField.IsReachable && fake.areAnyCreaturesSent (  ) && ! isDead (  ) )
			{
				// At least one obstacle is on the way and not destroyed yet
				return ;
			}
		}
		if ( ! hasEnoughHumanResorces (  ) )
		{
			// Play not enough resource sound feedback
			Singleton<AudioManager>.Instance.PlayFX ( "g_not_enough_res" , transform , 1 ) ;
			ShowInactiveChoiceMenu (  ) ;
			IngameMenu.Instance.showSubtitle ( IngameSubtitles.SubtitleType.NoActors ) ;
			StartCoroutine ( startGlowEvent (  ) ) ;
			return ;
		}
		if ( ! canAffordAction ( true ) )
		{
			Singleton<AudioManager>.Instance.PlayFX ( "g_not_enough_res" , transform , 1 ) ;
			IngameMenu.Instance.showSubtitle ( getResourceSubtitleType (  ) ) ;
			ShowInactiveChoiceMenu (  ) ;
			Tutorial.Instance.OnNotEnoughResources ( this ) ;
			StartCoroutine ( startGlowEvent (  ) ) ;
			return ;
		}
		List<TheRockObstacleFake> reachableFakes = new List<TheRockObstacleFake>() ;
		foreach ( TheRockObstacleFake fake in m_Fakes )
		{
			if ( fake.ParentField.IsReachable ) { reachableFakes.Add ( fake ) ; }
		}
		if ( reachableFakes.Count < 1 )
		{
			Singleton<AudioManager>.Instance.PlayFX ( "g_path_blocked" , transform , 1 ) ;
			IngameMenu.Instance.showSubtitle ( IngameSubtitles.SubtitleType.NoAcess ) ;
			ShowInactiveChoiceMenu (  ) ;
			StartCoroutine ( startGlowEvent (  ) ) ;
			// For each part not yet built, a path is blinked from the first worker's home to that
			// part.
			foreach ( TheRockObstacleFake fake in m_Fakes )
			{
				if ( ! fake.WasBuild )
				{
					CreatureBase worker = Singleton<ResourceManager>.Instance.FindFirstCreature ( this ) ;
					PathIndicator.Instance.BlinkTo ( worker.Home.ParentField , fake.ParentField ) ;
				}
			}
			return ;
		}
		// With both parts reachable, FindNearest chooses between them. It keeps the part with the
		// lowest path cost.
		if ( reachableFakes.Count > 1 ) { StartFakeAction ( FindNearest (  ) ) ; }
		else { StartFakeAction ( reachableFakes [ 0 ] ) ; }
		return ;
	}

	public override bool isDead () { return m_dead ; }

	/// <summary>
	/// Skips built, unreachable and pathless parts and keeps the lowest TotalCost. Ties keep the
	/// earlier part, and null is returned when no part has a path.
	/// </summary>
	TheRockObstacleFake FindNearest ( )
	{
		CreatureBase worker = Singleton<ResourceManager>.Instance.FindFirstCreature ( this ) ;
		PathfindingManager.Path shortestPath = null ;
		TheRockObstacleFake result = null ;
		foreach ( TheRockObstacleFake fake in m_Fakes )
		{
			if ( fake.WasBuild ) { continue ; }
			if ( fake.ParentField.IsReachable )
			{
				PathfindingManager.Path p = Singleton<PathfindingManager>.Instance.FindPath ( worker.Home.ParentField , fake.ParentField , worker ) ;
				if ( p == null ) { continue ; }
				if ( shortestPath == null || shortestPath.TotalCost > p.TotalCost )
				{
					shortestPath = p ;
					result = fake ;
				}
			}
		}
		return result ;
	}

	void StartFakeAction ( TheRockObstacleFake fake )
	{
		// With the indicator red, the rock only glows.
		if ( m_SetIndicatorRed )
		{
			StartCoroutine ( startGlowEvent () ) ;
			return ;
		}
		// Clearing Dead blocks further clicks until a part reports back; the part's scheduleAction
		// runs through Unity's Invoke rather than a direct call.
		Dead = false ;
		Tutorial.Instance.OnObjectClicked ( this ) ;
		proceedSpecialCases ( this , 1 ) ;
		fake.Invoke ( "scheduleAction" , 0 ) ;
	}

	public void onSwitchDestroyType ( string name )
	{
		// The first part destroyed sets frame 2 for left or 1 for right, resets creature counters
		// and makes the rock clickable again. The second finishes the rock, sets frame 3, stops
		// the goal stars and starts the death effect.
		if ( name.ToLower().Contains ( "left" ) )
		{
			m_LeftPartDestroyed = true ;
			if ( m_RightPartDestroyed )
			{
				Dead = false ;
				OnActionFinish (  ) ;
				m_FrameAssist.Frame = 3 ;
				if ( m_goalStars != null ) { m_goalStars.Stop (  ) ; }
				StartCoroutine ( ActivateDeath (  ) ) ;
			}
			else
			{
				m_FrameAssist.Frame = 2 ;
				resetCreatureCounters (  ) ;
				Dead = true ;
			}
		}
		if ( name.ToLower().Contains ( "right" ) )
		{
			m_RightPartDestroyed = true ;
			if ( m_LeftPartDestroyed )
			{
				Dead = false ;
				OnActionFinish (  ) ;
				m_FrameAssist.Frame = 3 ;
				if ( m_goalStars != null ) { m_goalStars.Stop (  ) ; }
				StartCoroutine ( ActivateDeath (  ) ) ;
			}
			else
			{
				m_FrameAssist.Frame = 1 ;
				resetCreatureCounters (  ) ;
				Dead = true ;
			}
		}
	}

	public void ActivateFade ( string name , float actionTime )
	{
		m_FadeObject = ( Instantiate ( IngameMenu.Instance.m_FadeObjectPrefab , transform.position , transform.rotation ) as GameObject ).GetComponent<FadingObject>() ;
		m_FadeObject.transform.localScale = transform.lossyScale ;
		// Fades toward the frame the rock will show next: 3 once a part is already gone, otherwise
		// 2 for left or 1 for right, matching onSwitchDestroyType.
		if ( m_RightPartDestroyed || m_LeftPartDestroyed )
		{
			m_FadeObject.ActivateFading ( m_FrameAssist.Frames [ 3 ] , actionTime , this ) ;
		}
		else if ( name.ToLower (  ) .Contains ( "left" ) )
		{
			m_FadeObject.ActivateFading ( m_FrameAssist.Frames [ 2 ] , actionTime , this ) ;
		}
		else if ( name.ToLower (  ) .Contains ( "right" ) )
		{
			m_FadeObject.ActivateFading ( m_FrameAssist.Frames [ 1 ] , actionTime , this ) ;
		}
	}

	public override void OnFixAllButtonPressed ()
	{
		base.OnFixAllButtonPressed () ;
		StartCoroutine ( ActivateDeath (  ) ) ;
	}

	/// <summary>
	/// Plays all child particles, waits 0.1 seconds, starts the fade, and disables the renderer a
	/// second later.
	/// </summary>
	protected IEnumerator ActivateDeath ()
	{
		LeanTween.cancel ( gameObject ) ;
		foreach ( ParticleSystem particle in m_Particles ) { particle.Play (  ) ; }
		yield return new WaitForSeconds ( 0.1F ) ;
		Utils.LeanFadeTo ( gameObject , 0 , 1 , false , true ) ;
		yield return new WaitForSeconds ( 1 ) ;
		Renderer.enabled = false ;
	}
}
