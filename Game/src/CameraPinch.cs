using UnityEngine;

/// <summary>
/// Two-finger pinch zoom of the camera on touch screens. A desktop has no touches, so the camera
/// is never pinched and never zoomed in.
/// </summary>
public class CameraPinch : MonoBehaviour
{
	public bool IsPinching
	{
		get { return false; }
	}

	/// <summary>
	/// Back to the full view, so a tutorial hint is seen whole. Nothing was zoomed in here.
	/// </summary>
	public void ZoomOut()
	{
	}
}
