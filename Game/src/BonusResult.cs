/// <summary>
/// State of a level's bonus design goal.
/// </summary>
public enum BonusResult
{
	Neutral,
	Complete,
	Fail,
}
