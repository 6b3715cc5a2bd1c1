using UnityEngine;

/// <summary>
/// Judges the current level's bonus design goal (LevelManager.LevelData.BonusDesignGoal).
/// </summary>
public static class BonusDesignGoals
{
	/// <summary>
	/// A goal "bdg" + plant type (such as "bdgFlowerPlant1") asks that every plant of the level
	/// grows as that type: failed while one has grown as another, neutral while one has not grown
	/// yet, complete once all have grown as asked. An empty goal is no goal and stays neutral.
	/// </summary>
	public static BonusResult CurrentResult()
	{
		string goal = Singleton<LevelManager>.Instance.CurrentLevel.BonusDesignGoal;
		if (goal == string.Empty) return BonusResult.Neutral;

		BonusResult result = BonusResult.Complete;
		foreach (Plant plant in Object.FindObjectsOfType<Plant>())
		{
			if (plant.GrownLevel == 0)
			{
				result = BonusResult.Neutral;
			}
			else if (!string.Equals(goal, "bdg" + plant.PlantType, System.StringComparison.OrdinalIgnoreCase))
			{
				return BonusResult.Fail;
			}
		}
		return result;
	}
}
