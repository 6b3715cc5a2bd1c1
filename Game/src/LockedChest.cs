/*
 * Marks the current level's chest as completed in the profile when its action finishes and
 * switches the lock to frame 1. A glow event also makes the lock glow.
 */
using System.Collections;
using UnityEngine;

public class LockedChest : Obstacle
{
	public FrameAssist Lock;

	private ObjectBase LockBase;

	protected override void OnActionFinish()
	{
		base.OnActionFinish();
		ProfileLevelData levelData = Singleton<SaveManager>.Instance.ProfileData.GetLevelData(Singleton<LevelManager>.Instance.LevelID);
		levelData.HasCompletedChest = true;
		Lock.Frame = 1;
	}

	protected override void Start()
	{
		base.Start();
		LockBase = Lock.GetComponent<ObjectBase>();
	}

	protected override IEnumerator startGlowEvent()
	{
		LockBase.StartGlowing();
		return base.startGlowEvent();
	}
}
