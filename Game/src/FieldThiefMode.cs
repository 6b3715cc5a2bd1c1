using UnityEngine;

/// <summary>
/// A field the player's thief clicks to walk to. Each keeps its own collision flag, which stays
/// set until the level lets the player act.
/// </summary>
public class FieldThiefMode : Field
{
	public bool IgnoreCollisionsOnField = true;

	private bool isIgnoringMouse()
	{
		return IgnoreCollisionsOnField || ObjectBase.IgnoreCollisionsOnObjects;
	}

	public void OnSortedMouseEnter()
	{
		if (isIgnoringMouse() || IngameMenu.Instance == null)
		{
			return;
		}
		IngameMenu.Instance.Indicator.FieldObj = this;
	}

	public void OnSortedMouseExit()
	{
		if (IngameMenu.Instance != null && IngameMenu.Instance.Indicator.FieldObj == this)
		{
			IngameMenu.Instance.Indicator.FieldObj = null;
		}
	}

	public void OnSortedMouseUp()
	{
		if (isIgnoringMouse() || !IsReachable || GameWorld.Instance.IsLevelFinished)
		{
			return;
		}
		Worker worker = GameWorld.Instance.ThiefModeWorker;
		if (worker == null || worker.ThiefModeEscaping)
		{
			return;
		}
		worker.Goto(this);
	}
}
