using UnityEngine;

/// <summary>
/// An object whose state is kept in a saved level: GameStateManager hands each one the
/// StateContext stored under its UniqueID, or calls StateContextNotFound when there is none.
/// </summary>
public class StateBehaviour : RaycastMonoBehavior
{
	/// <summary>
	/// A creature's speciality. None (also named Misc) is a plain creature, 0, which takes
	/// chained and scheduled orders.
	/// </summary>
	public enum ExpertType
	{
		None,
		Misc = None,
		Resource,
		Workbench,
		Insect,
		Security,
		Animal,
		Water,
	}

	/// <summary>
	/// Key of this object's context in the GameState: name and whole-number position. Null means
	/// the object is not saved and gets StateContextNotFound on load.
	/// </summary>
	public virtual string UniqueID
	{
		get { return string.Format("{0}_{1}_{2}", name, (int)transform.position.x, (int)transform.position.y); }
	}

	bool m_LevelIDTaken;
	string m_LevelID;

	/// <summary>
	/// The UniqueID as GameStateManager first took it: when the level was made (or at the first
	/// save, for an object made later), so the state is found again wherever the object has moved.
	/// </summary>
	public string LevelID
	{
		get
		{
			if (!m_LevelIDTaken)
			{
				m_LevelID = UniqueID;
				m_LevelIDTaken = true;
			}
			return m_LevelID;
		}
	}

	public virtual void Save(StateContext ctx)
	{
	}

	public virtual void Load(StateContext ctx)
	{
	}

	public virtual void StateContextNotFound()
	{
	}

	/// <summary>
	/// Runs after every object of the scene has been loaded.
	/// </summary>
	public virtual void Postload()
	{
	}
}
