/// <summary>
/// Judges the current level's bonus design goal (LevelManager.LevelData.BonusDesignGoal).
/// </summary>
public static class BonusDesignGoals
{
	/// <summary>
	/// The rules of the bonus design goals are not part of this project, so no goal is ever
	/// judged complete or failed.
	/// </summary>
	public static BonusResult CurrentResult()
	{
		return BonusResult.Neutral;
	}
}
