/*
 * Pairs an animation name with its controller for serialized lists.
 */
using UnityEngine;

[System.Serializable]
public class CreatureAnimation
{
	public string AnimationName;
	public RuntimeAnimatorController Animation;
	
	public CreatureAnimation(string key, RuntimeAnimatorController value) {
		AnimationName = key;
		Animation = value;
	}
}
