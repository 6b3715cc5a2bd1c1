/*
 * Plays one sound effect at random intervals when Update is called with the emitter's transform.
 * The first qualifying call only schedules a play between StartTime and Interval.y seconds later;
 * each play after that reschedules between Interval.x and Interval.y.
 */
using UnityEngine;

public class RepeatedSFX{

	public string SFX;
	public Vector2 Interval = Vector2.zero;
	public float StartTime;
	private float _nextTime;

	private bool _enabled = true;
	public bool Enabled{
		get{ return _enabled; }
		set{
			if(_enabled != value){
				_enabled = value;
				// Zeroing the time makes the next Update schedule afresh.
				_nextTime = 0f;
			}
		}
	}

	public bool CheckAudioPlaying = true;
	public float Volume = 1f;

	public void Update(Transform transform){

		if(!_enabled || string.IsNullOrEmpty(SFX)){
			return;
		}

		if(Interval.x <= 0f || Interval.y <= 0f){
			return;
		}

		if(_nextTime <= 0){
			_nextTime = Time.timeSinceLevelLoad + Random.Range(StartTime, Interval.y);
		}
		else if(Time.timeSinceLevelLoad >= _nextTime){
			// With CheckAudioPlaying set, a play is skipped while the same effect is already
			// playing, but the next time is still rescheduled.
			if(!Singleton<AudioManager>.Instance.IsPlayingFX(SFX) || !CheckAudioPlaying)
            {
                Singleton<AudioManager>.Instance.PlayFX(SFX, transform, Volume);
            }
            _nextTime = Time.timeSinceLevelLoad + Random.Range(Interval.x, Interval.y);
		}
	}
}
