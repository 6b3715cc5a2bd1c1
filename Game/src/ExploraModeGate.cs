using UnityEngine;

/// <summary>
/// A gate that the level's switches open and close. Closing it also closes ExploraBlockDir, the
/// field behind it, unless the level's ExploraIgnore count has passed the gate's own.
/// </summary>
public class ExploraModeGate : Obstacle
{
	public Field ExploraBlockDir;
	public int ExploraIgnore;
}
