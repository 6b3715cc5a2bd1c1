using UnityEngine;

/// <summary>
/// This class derive from Snake and actually replace it. Snake wass used as world/forest noise
/// So sound management of this animal is different 
/// Animation of fake attack are overriden
/// additionally, count of trophies are changed here
/// </summary>
public class WolfStatic : Snake
{
	
	/// <summary>
	///  init sfx names
	/// </summary>
	protected override void Awake( )
	{
		// change sfx
		SFXname = "g_wolf_growl";
		// The same growl plays on both appearing and disappearing.
		SFXdissapearing = "g_wolf_growl";
        // The pair sets the interval bounds, 25 to 40.
        m_interval = new Vector2( 25f, 40f );
        m_SoundVolume = 0.5f;
		
		/// base class initialization
		base.Awake();
	}

	
	/// <summary>
	/// Overriden method of Snake
	/// Path is not animated - just silent play sfx on dissapearing position
	/// </summary>
	public override void OnFakeActionFinished()
	{
		// let wolf to attack
		WolfDynamic.m_CanAttack = true;
		
		
        Singleton<AudioManager>.Instance.PlayFX(SFXdissapearing, this.transform.position, 1.0f);
		
        SaveData saveData = Singleton<SaveManager>.Instance.ProfileData;
        // The count is raised first, so the switch below unlocks a tier exactly when the count
        // reaches 1, 50 or 150.
        saveData.TrophyData.TrophyAnimalCount++;
		
        Singleton<SocialManager>.Instance.ReportAchievement("trophyRealAnimals", 1d, true);

        switch (saveData.TrophyData.TrophyAnimalCount)
        {
            case 1:
                saveData.UnlockTrophy("trophyRealAnimals", 1);
                break;
            case 50:
                saveData.UnlockTrophy("trophyRealAnimals", 2);
                break;
            case 150:
                saveData.UnlockTrophy("trophyRealAnimals", 3);
                break;
        }

		// actually call OnFakeActionFinished to do all initializations
		base.OnFakeActionFinished();
	}
}
