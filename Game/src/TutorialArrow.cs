/*
 * Shows a looping pointer animation at a screen point. show works out a target point and a
 * rotation from a compass name or a numeric angle, then starts ActivateArrow, which slides the
 * arrow in from 40 units away, pulses it four times between the target and the halfway point while
 * fading the light child, slides it back out and restarts itself. hide stops the loop and makes
 * every child sprite transparent. All moves and waits run on real time, so the arrow keeps
 * animating while the game's time scale is zero.
 */
using UnityEngine;
using System.Collections;

public class TutorialArrow : MonoBehaviour
{
	public Transform m_ArrowLightTransform;

	Vector3 m_DestinationPos;
	Vector3 m_HalfwayPos;
	Vector3 m_InitPos;
	/// <summary>
	/// Distance in world units between the target point and the start point of each slide.
	/// </summary>
	static float m_InitialLength = 40;

	static float m_LongerMoveTime = 0.9f;
	static float m_ShorterMoveTime = 0.6f;
	static float m_FadeTime = 0.3f;

	/// <summary>
	/// Parameter bags shared between ActivateArrow and the CloserInMoveArgs/CloserOutMoveArgs
	/// helpers; each tween reads position, time and alpha back out of them, so a helper must run
	/// before the tween that uses its values.
	/// </summary>
	Hashtable m_TweenerArgs = new Hashtable ();
	Hashtable m_FadeArgs = new Hashtable ();

	void Awake ()
	{
		// Starts hidden, so the arrow stays invisible until show is called.
		hide ();
	}

	/// <summary>
	/// When subType is given, pos and size must both have values, since .Value throws on an empty
	/// Nullable; the Vector3 results are narrowed to 2D, dropping z.
	/// </summary>
	public void show (Vector3? pos, string dir, Vector3? size, string subType = null)
	{
		Vector2 pos2D = new Vector2 ();
		float angle = getAngle (dir);
		if (subType != null) {
			if (subType == "PotPlant" || subType == "BedPlant" || subType == "WaterPlant" ||
			    subType == "WaterPlant1" || subType == "WaterPlant2" || subType == "WaterStand" ||
			    subType == "ToolStand" || subType == "SeedStand" || subType == "WoodStand" ||
			    subType == "AnimalStand" || subType == "StorageStand" || subType == "GhostStand" ||
			    subType == "ExchangeOutpost" || subType == "Chapel") {
				// Listed object types point a quarter of the way into the object on both axes,
				// e.g. pos (10,20) and size (8,4) give (12,21); Van2 uses a quarter of the width
				// and half the height, and all others the centre.
				pos2D = pos.Value + size.Value / 4;
			} else if (subType == "Van2") {
				pos2D.x = pos.Value.x + size.Value.x / 4;
				pos2D.y = pos.Value.y + size.Value.y / 2;
			} else {
				pos2D.x = pos.Value.x + size.Value.x / 2;
				pos2D.y = pos.Value.y + size.Value.y / 2;
			}
		} else {
			// If no position is given, set the arrow in the middle of the screen
			if (pos == null) {
				pos2D.x = pos2D.y = 0;
			} else
				pos2D = pos.Value;
		}
		// The start point lies 40 units along angle + 90 degrees; for "S" (0) the direction is
		// (0,1), so the arrow starts 40 units above the target and slides down onto it; for "N"
		// (180) it starts below.
		float angleRad = Mathf.Deg2Rad * (angle + 90);
		Vector2 angleVec = new Vector2 (Mathf.Cos (angleRad), Mathf.Sin (angleRad));
	
		m_DestinationPos = pos2D;
		m_InitPos = pos2D + angleVec * m_InitialLength;
		m_HalfwayPos = (m_DestinationPos + m_InitPos) / 2;

		m_TweenerArgs ["ignoretimescale"] = true;
		m_FadeArgs ["ignoretimescale"] = true;

		// Begins at the start point, still transparent from hide or from the previous cycle's
		// fade-out.
		transform.position = pos2D + angleVec * m_InitialLength;
		transform.rotation = Quaternion.AngleAxis (angle, new Vector3 (0, 0, 1));
		transform.localScale = new Vector3 (0.6f, 0.6f);

		// Started by name so that hide's StopCoroutine with the same string can stop it.
		StartCoroutine ("ActivateArrow");
	}


	/// <summary>
	/// One cycle lasts 0.9 + 4 × 0.6 + 0.9 = 4.2 real seconds: slide in while the whole arrow fades
	/// in, four 0.6 s moves alternating between halfway and target while the light fades out and
	/// in, then slide back to the start while fading out.
	/// </summary>
	IEnumerator ActivateArrow ()
	{
		m_TweenerArgs ["position"] = m_DestinationPos;
		m_TweenerArgs ["time"] = m_LongerMoveTime;
		m_FadeArgs ["time"] = m_FadeTime;
		m_FadeArgs ["alpha"] = 1f;
		LeanTween.move (gameObject, (Vector3)m_TweenerArgs ["position"], (float)m_TweenerArgs ["time"]).setUseEstimatedTime (true).setEase (LeanTweenType.easeInOutQuad);
		Utils.LeanFadeTo (gameObject, (float)m_FadeArgs ["alpha"], (float)m_FadeArgs ["time"], true, true, LeanTweenType.linear);
		yield return StartCoroutine (WaitForRealSeconds (m_LongerMoveTime));
		
		// Time stays 0.6 for the next four moves, because the helpers change only position and
		// alpha.
		m_TweenerArgs ["time"] = m_ShorterMoveTime;
		m_FadeArgs ["time"] = m_ShorterMoveTime;
		CloserOutMoveArgs ();
		LeanTween.move (gameObject, (Vector3)m_TweenerArgs ["position"], (float)m_TweenerArgs ["time"]).setUseEstimatedTime (true).setEase (LeanTweenType.easeInOutQuad);
		Utils.LeanFadeTo (m_ArrowLightTransform.gameObject, (float)m_FadeArgs ["alpha"], (float)m_FadeArgs ["time"], true, true, LeanTweenType.linear);
		yield return StartCoroutine (WaitForRealSeconds (m_ShorterMoveTime));

		CloserInMoveArgs ();
		LeanTween.move (gameObject, (Vector3)m_TweenerArgs ["position"], (float)m_TweenerArgs ["time"]).setUseEstimatedTime (true).setEase (LeanTweenType.easeInOutQuad);
		Utils.LeanFadeTo (m_ArrowLightTransform.gameObject, (float)m_FadeArgs ["alpha"], (float)m_FadeArgs ["time"], true, true, LeanTweenType.linear);
		yield return StartCoroutine (WaitForRealSeconds (m_ShorterMoveTime));

		CloserOutMoveArgs ();
		LeanTween.move (gameObject, (Vector3)m_TweenerArgs ["position"], (float)m_TweenerArgs ["time"]).setUseEstimatedTime (true).setEase (LeanTweenType.easeInOutQuad);
		Utils.LeanFadeTo (m_ArrowLightTransform.gameObject, (float)m_FadeArgs ["alpha"], (float)m_FadeArgs ["time"], true, true, LeanTweenType.linear);
		yield return StartCoroutine (WaitForRealSeconds (m_ShorterMoveTime));
		
		CloserInMoveArgs ();
		LeanTween.move (gameObject, (Vector3)m_TweenerArgs ["position"], (float)m_TweenerArgs ["time"]).setUseEstimatedTime (true).setEase (LeanTweenType.easeInOutQuad);
		Utils.LeanFadeTo (m_ArrowLightTransform.gameObject, (float)m_FadeArgs ["alpha"], (float)m_FadeArgs ["time"], true, true, LeanTweenType.linear);
		yield return StartCoroutine (WaitForRealSeconds (m_ShorterMoveTime));

		m_TweenerArgs ["position"] = m_InitPos;
		m_TweenerArgs ["time"] = m_LongerMoveTime;
		m_FadeArgs ["alpha"] = 0f;
		m_FadeArgs ["time"] = m_LongerMoveTime;
		LeanTween.move (gameObject, (Vector3)m_TweenerArgs ["position"], (float)m_TweenerArgs ["time"]).setUseEstimatedTime (true).setEase (LeanTweenType.easeInOutQuad);
		Utils.LeanFadeTo (gameObject, (float)m_FadeArgs ["alpha"], (float)m_FadeArgs ["time"], true, true, LeanTweenType.linear);
		yield return StartCoroutine (WaitForRealSeconds (m_LongerMoveTime));

		// Starts a fresh copy by name instead of looping, so the current coroutine ends and hide
		// can still stop the new one.
		StartCoroutine ("ActivateArrow");
	}

	void CloserInMoveArgs ()
	{
		m_TweenerArgs ["position"] = m_DestinationPos;
		m_FadeArgs ["alpha"] = 1f;
	}

	void CloserOutMoveArgs ()
	{
		m_TweenerArgs ["position"] = m_HalfwayPos;
		m_FadeArgs ["alpha"] = 0f;
	}

	/// <summary>
	/// Compass names map to a rotation about z in 45-degree steps from S = 0 through SE, E, NE, N,
	/// NW, W to SW = 315; any other string is parsed as a number.
	/// </summary>
	float getAngle (string dir)
	{
		switch (dir) {
		case "N":
			return 180f;
		case "E":
			return 90f;
		case "S":
			return 0f;
		case "W":
			return 270f;
		case "NE":
			return 135f;
		case "SE":
			return 45f;
		case "SW":
			return 315f;
		case "NW":
			return 225f;
		default:
			return getAngleByValue (Utils.ToFloat (dir));
		}
	}

	float getAngleByValue (float angle)
	{
		// Values above 360 lose whole turns, e.g. 450 becomes 90 and 720 becomes 0, while exactly
		// 360 is returned unchanged; negatives are mirrored, e.g. -90 gives 360 - 90 = 270.
		if (angle > 360) {
			return angle = angle - 360 * Mathf.Floor (Mathf.Abs (angle) / 360);
		}
		if (angle < 0) {
			return angle = 360 - getAngleByValue (Mathf.Abs (angle));
		}
		return angle;
	}

	public void hide ()
	{
		// Resets every child sprite to transparent white, so any tint set elsewhere is lost.
		foreach (SpriteRenderer sr in transform.GetComponentsInChildren<SpriteRenderer> ()) {
			sr.color = new Color (1f, 1f, 1f, 0);
		}
		StopCoroutine ("ActivateArrow");
		LeanTween.cancel (gameObject);
		LeanTween.cancel (m_ArrowLightTransform.gameObject);
	}

	public void ChangeToGuiLayer (bool isTrue)
	{
		// Only the arrow itself and the light object change layer; other children keep theirs.
		string layer = (isTrue) ? "Gui" : "Default";
		gameObject.layer = LayerMask.NameToLayer (layer);
		m_ArrowLightTransform.gameObject.layer = LayerMask.NameToLayer (layer);
	}

	/// <summary>
	/// Polls the unscaled clock once per frame, so waits still end when Time.timeScale is zero, in
	/// step with the tweens' setUseEstimatedTime(true).
	/// </summary>
	private IEnumerator WaitForRealSeconds (float time)
	{
		float start = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup < start + time) {
			yield return null;
		}
	}
}
