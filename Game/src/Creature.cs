/*
 * Drives a creature's Animator and turns its animation frames into sound effects and work effects
 * on the object it acts on. setAnimation waits one frame through a coroutine, then plays the
 * requested state, sets speed from the given duration, clears frame tracking and looks up
 * animation data keyed by animation, actor and target names. Each Update, UpdateAnimEvents
 * compares the current frame with the one recorded last time to play sounds for the frames passed,
 * or keeps looping sounds running while the renderer is visible. Both paths share the
 * previous-frame fields and the cached animation data.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class Creature : MonoBehaviour
{
	private class AnimNames
	{
		public string ActorName;

		public string AnimName;

		public string TargetName;
	}

	private class AnimFrameInfo
	{
		/// <summary>
		/// Returned when no clip is playing; its CurrentFrame of -1 makes UpdateAnimEvents skip all
		/// sound handling.
		/// </summary>
		public static AnimFrameInfo EMPTY = new AnimFrameInfo
		{
			CurrentFrame = -1,
			FrameCount = -1
		};

		public float NormalizedTime;

		public int CurrentFrame;

		public int FrameCount;
	}

	[SerializeField]
	public string BalanceID;

	public Animator animator;

	/// <summary>
	/// Set by setAnimation; null makes UpdateAnimEvents stop every looping sound.
	/// </summary>
	private AnimationManager.AnimationData _animDataCache;

	public bool AnimEventsEnabled;

	/// <summary>
	/// -1 means not yet seeded: the next UpdateAnimEvents only records the frame and plays nothing,
	/// so a new animation does not fire events from the previous one.
	/// </summary>
	private int _prevFrame = -1;

	private float _prevNormTime = -1f;

	/// <summary>
	/// Prefixed names of looping sounds this creature started, kept so they can be stopped later.
	/// </summary>
	private List<string> _currentLoopingSounds = new List<string>();

	/// <summary>
	/// Looked up from BalanceManager on every access, not cached.
	/// </summary>
	public BalanceManager.CreatureData Balance => Singleton<BalanceManager>.Instance.GetCreatureById(BalanceID);

	public RuntimeAnimatorController CurrentController
	{
		get
		{
			if (animator != null)
			{
				return animator.runtimeAnimatorController;
			}
			return null;
		}
		set
		{
			// The "dir" value is read before the controller swap and written back after it, so the
			// facing carries over to the new controller.
			int direction = Direction;
			if (animator != null)
			{
				animator.runtimeAnimatorController = value;
			}
			Direction = direction;
		}
	}

	public int Direction
	{
		get
		{
			if (CurrentController == null)
			{
				return 0;
			}
			// The float is truncated toward zero by the cast.
			return (int)animator.GetFloat("dir");
		}
		set
		{
			if (CurrentController != null)
			{
				animator.SetFloat("dir", value);
			}
		}
	}

	public ObjectBase ActionTarget
	{
		get
		{
			CreatureBase creatureBase = base.gameObject.GetComponent<CreatureBase>();
			if (creatureBase == null)
			{
				return null;
			}
			// The current action object wins; TargetObj is only the fallback.
			if (creatureBase.CurrentActionObject == null)
			{
				return creatureBase.TargetObj;
			}
			return creatureBase.CurrentActionObject;
		}
	}

	private void Start()
	{
		animator = GetComponent<Animator>();
	}

	private void Update()
	{
		UpdateAnimEvents();
	}

	private System.Collections.IEnumerator waitNextFrame(string animName, string state = null, float time = 1f, float normalizedTime = 0f)
	{
		yield return null;
		setAnimation(animName, state, time, normalizedTime, waitFrame: false);
	}

	/// <summary>
	/// Objects with a Raft are ignored. With waitFrame true the call is repeated next frame with
	/// waitFrame false; on an inactive object no coroutine can start, so the request is dropped.
	/// </summary>
	public void setAnimation(string animName, string state = null, float time = 1f, float normalizedTime = 0f, bool waitFrame = true)
	{
		if (GetComponent<Raft>() != null)
		{
			return;
		}
		if (waitFrame)
		{
			if (base.gameObject.activeInHierarchy)
			{
				StartCoroutine(waitNextFrame(animName, state, time, normalizedTime));
			}
			return;
		}
		if (animator == null)
		{
			animator = GetComponent<Animator>();
		}
		// A nonzero normalizedTime plays state, or animName if state is null, from that point; a
		// state alone plays from its start; with neither, the running state continues and only
		// speed and data change.
		if (state != null || normalizedTime != 0f)
		{
			if (normalizedTime != 0f)
			{
				animator.Play(state ?? animName, 0, normalizedTime);
			}
			else
			{
				animator.Play(state, 0);
			}
		}
		// time acts as a duration scale: time 2 gives speed 0.5, half speed.
		animator.speed = 1f / time;
		_prevFrame = -1;
		_prevNormTime = -1f;
		AnimNames currentAnimNames = GetCurrentAnimNames();
		currentAnimNames.AnimName = (string.IsNullOrEmpty(state) ? animName : state);
		// Trailing digits are dropped from the target name, so a name ending in "12" is looked up
		// by the part before the digits.
		currentAnimNames.TargetName = currentAnimNames.TargetName.TrimEnd('1', '2', '3', '4', '5', '6', '7', '8', '9', '0');
		_animDataCache = Singleton<AnimationManager>.Instance.GetAnimationData(currentAnimNames.AnimName, currentAnimNames.ActorName, currentAnimNames.TargetName);
	}

	private void UpdateAnimEvents()
	{
		if (!AnimEventsEnabled)
		{
			return;
		}
		string soundPrefix = "g_anim_";
		AnimFrameInfo currentAnimFrame = GetCurrentAnimFrame();
		if (_prevFrame < 0)
		{
			_prevFrame = currentAnimFrame.CurrentFrame;
			_prevNormTime = currentAnimFrame.NormalizedTime;
			return;
		}
		if (currentAnimFrame.CurrentFrame >= 0)
		{
			AudioManager audioManager = Singleton<AudioManager>.Instance;
			AnimationManager animationManager = Singleton<AnimationManager>.Instance;
			if (_animDataCache == null)
			{
				for (int i = _currentLoopingSounds.Count - 1; i >= 0; i--)
				{
					audioManager.StopFX(_currentLoopingSounds[i], base.transform);
				}
				_currentLoopingSounds.Clear();
			}
			else if (_animDataCache.Looped)
			{
				// Without a Renderer on this object the creature counts as not visible and every
				// loop is stopped.
				bool isVisible = base.gameObject.GetComponent<Renderer>() != null && base.gameObject.GetComponent<Renderer>().isVisible;
				for (int i = _currentLoopingSounds.Count - 1; i >= 0; i--)
				{
					string loopingSound = _currentLoopingSounds[i];
					// Stored names carry the prefix; it is removed before comparing with the
					// data's list, which holds bare names.
					if (!isVisible || !_animDataCache.SoundsLooping.Contains(loopingSound.Substring(soundPrefix.Length)))
					{
						audioManager.StopFX(loopingSound, base.transform);
						_currentLoopingSounds.RemoveAt(i);
					}
				}
				if (isVisible)
				{
					foreach (string item in _animDataCache.SoundsLooping)
					{
						string soundName = soundPrefix + item;
						if (!audioManager.IsPlayingFX(soundName))
						{
							audioManager.PlayFX(soundName, base.transform, 1f);
							if (!_currentLoopingSounds.Contains(soundName))
							{
								_currentLoopingSounds.Add(soundName);
							}
						}
					}
				}
			}
			else
			{
				// One-shot animation: all loops stop, then sounds for the frames passed since the
				// last update are played.
				for (int i = _currentLoopingSounds.Count - 1; i >= 0; i--)
				{
					audioManager.StopFX(_currentLoopingSounds[i], base.transform);
				}
				_currentLoopingSounds.Clear();
				List<string> soundsToPlay = new List<string>();
				ObjectBase actionTarget = ActionTarget;
				bool triggerWorkEffect = false;
				// A jump of a full cycle or more, e.g. normalized time 0.9 to 2.0, plays sounds
				// for the whole clip and always triggers the work effect.
				if (currentAnimFrame.NormalizedTime - _prevNormTime >= 1f)
				{
					soundsToPlay.AddRange(animationManager.GetSoundsToPlay(_animDataCache, 0, currentAnimFrame.FrameCount));
					triggerWorkEffect = true;
				}
				else
				{
					// Wrap-around: with previous frame 28 and current frame 3, sounds run from 28
					// to the clip end, then from 0 to 3.
					if (_prevFrame > currentAnimFrame.CurrentFrame)
					{
						soundsToPlay.AddRange(animationManager.GetSoundsToPlay(_animDataCache, _prevFrame, currentAnimFrame.FrameCount));
						triggerWorkEffect = animationManager.ShouldTriggerWorkEffectEvent(_animDataCache, _prevFrame, currentAnimFrame.FrameCount);
						_prevFrame = 0;
					}
					soundsToPlay.AddRange(animationManager.GetSoundsToPlay(_animDataCache, _prevFrame, currentAnimFrame.CurrentFrame));
					triggerWorkEffect |= animationManager.ShouldTriggerWorkEffectEvent(_animDataCache, _prevFrame, currentAnimFrame.CurrentFrame);
				}
				foreach (string item2 in soundsToPlay)
				{
					audioManager.PlayFX(soundPrefix + item2, base.transform, 1f);
				}
				if (actionTarget != null && triggerWorkEffect)
				{
					actionTarget.TriggerWorkEffect();
				}
			}
		}
		// Recorded even when the frame is -1, which makes the next update only reseed.
		_prevFrame = currentAnimFrame.CurrentFrame;
		_prevNormTime = currentAnimFrame.NormalizedTime;
	}

	private AnimNames GetCurrentAnimNames()
	{
		string actorName = BalanceID;
		// Left empty here; setAnimation fills it in.
		string animName = string.Empty;
		string targetName = string.Empty;
		CreatureBase creatureBase = base.gameObject.GetComponent<CreatureBase>();
		if (creatureBase != null)
		{
			ObjectBase target = creatureBase.CurrentActionObject;
			if (target == null)
			{
				// Falls back to LastTargetObj, unlike ActionTarget, which falls back to TargetObj.
				target = creatureBase.LastTargetObj;
			}
			if (target != null && target.ObjectLevelObject != null)
			{
				targetName = target.ObjectLevelObject.BalanceID;
			}
		}
		return new AnimNames
		{
			ActorName = actorName,
			AnimName = animName,
			TargetName = targetName
		};
	}

	private AnimFrameInfo GetCurrentAnimFrame()
	{
		if (animator == null || animator.runtimeAnimatorController == null)
		{
			return AnimFrameInfo.EMPTY;
		}
		AnimatorStateInfo currentAnimatorStateInfo = animator.GetCurrentAnimatorStateInfo(0);
		AnimatorClipInfo[] currentAnimatorClipInfo = animator.GetCurrentAnimatorClipInfo(0);
		if (currentAnimatorClipInfo.Length > 0 && currentAnimatorClipInfo[0].clip != null)
		{
			AnimationClip clip = currentAnimatorClipInfo[0].clip;
			// Rounded up: 30 fps over 1.01 s gives 30.3, so 31 frames.
			int frameCount = Mathf.CeilToInt(clip.frameRate * clip.length);
			return new AnimFrameInfo
			{
				NormalizedTime = currentAnimatorStateInfo.normalizedTime,
				CurrentFrame = Mathf.FloorToInt(currentAnimatorStateInfo.normalizedTime % 1f * (float)frameCount),
				FrameCount = frameCount
			};
		}
		// Only the first clip on layer 0 is used; with none, the sentinel is returned.
		return AnimFrameInfo.EMPTY;
	}
}
