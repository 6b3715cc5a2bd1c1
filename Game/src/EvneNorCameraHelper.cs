using UnityEngine;

/// <summary>
/// Sits on the main camera, under the promotion UI. Close is what Escape does while that UI is
/// open.
/// </summary>
public class EvneNorCameraHelper : MonoBehaviour
{
	/// <summary>
	/// Closes the open promotion UI. EvneNorManager opens none in this build, so this only marks
	/// it closed.
	/// </summary>
	public void Close()
	{
		Singleton<EvneNorManager>.Instance.IsActiveUI = false;
	}
}
