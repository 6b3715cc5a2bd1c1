/*
 * Holds the player's trophy progress as a set of integer counters plus one array of bonus flags,
 * and saves and restores them through .NET's ISerializable pattern. The parameterless constructor
 * sets every counter to zero and the flag array to seven false entries. The deserializing
 * constructor runs that constructor first, then overwrites each value by name from the
 * SerializationInfo. GetObjectData writes the same set of names that constructor reads, so a value
 * round-trips only if its key string matches exactly in both places, whatever the order. Missing
 * keys make loading throw, except TrophyExpertDiffCount, whose read and write are each wrapped so
 * failures are logged and skipped.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using UnityEngine;

#pragma warning disable 168
#pragma warning disable 219

/// <summary>
/// Marking the class Serializable while implementing ISerializable makes a formatter call
/// GetObjectData to save and the (SerializationInfo, StreamingContext) constructor to load, instead
/// of copying fields itself.
/// </summary>
[Serializable()]
public class TrophyData : ISerializable
{
	
	/// <summary>
	/// Starting state for a new player: every counter begins at zero. A counter added to the class
	/// needs its zero here, a read in the deserializing constructor and an AddValue in
	/// GetObjectData, or saves will not carry it.
	/// </summary>
	public TrophyData ()
	{
		TrophyBonusesUsed = 0;
		TrophyDevRecordCount = 0;
		TrophyGoldCount = 0;
		TrophyBonusCount = 0;
		TrophyEarnedCount = 0;
		TrophyResourceCount = 0;
		TrophyPlantCount = 0;
		TrophyWateringCount = 0;
		TrophyTrader = 0;
		TrophyVillaUpgrades = 0;
		TrophyBuildingsCount = 0;
		TrophySupplierCount = 0;
		TrophyUpgradesCount = 0;
		TrophyAltarCount = 0;
		TrophyPierCount = 0;
		TrophyTimeCount = 0;
		TrophyAnimalCount = 0;
		TrophyGlidershackCount = 0;
		TrophyRubbleCount = 0;
		TrophyTNTCount = 0;
		TrophyWatertankRefillCount = 0;
		TrophySwitcherCount = 0;
		TrophyCoinsOnLevelsCollected = 0;

		TrophyChestsCollectedA = 0;
		TrophyChestsCollectedB = 0;
		TrophyChestsCollectedC = 0;
		TrophyChestsCollectedD = 0;
		TrophyChestsCollectedE = 0;

		TrophyScorpionStingCount = 0;
		TrophyThiefModeCaught = 0;
		TrophyCoinFrenzyFriends = 0;
		TrophyGhostCount = 0;
		TrophyBurglarCount = 0;

		TrophySpecialLevelCount = 0;
		TrophyBoatshackCount = 0;
		TrophyWaspCount = 0;
		TrophyWorkerStandCount = 0;
		TrophyWorkbenchCount = 0;

		TrophyDiveCount = 0;
		TrophyExpertDiffCount = 0;
		TrophyWeddingReadinesCount = 0;

		TrophyCoinsBuoysOnLevelsCollected = 0;

		TrophyChestsCollectedAB = 0;

		// The flag array starts with seven entries; loading replaces the whole array, so
		// afterwards its length is whatever length was saved.
		TrophyAllBonussUsed = new bool[7];
		// Sets each of the seven slots to false, the same value a fresh bool array already holds.
		for (int i =0;i<TrophyAllBonussUsed.Length;i++) {
			TrophyAllBonussUsed[i]=false;
		}

		TrophyNicoleCount = 0;
		TrophyMoleCount = 0;
		TrophyCoinsBaloonsOnLevelsCollected = 0;
		TrophyHuntFriends = 0;
		TrophyAutoHunterCount=0;

		TrophyDecorativesCount = 0;

		TrophyWolfCount=0;

		TrophyAnimalSucces=0;

		TrophyCEGoldCount = 0;
		TrophyCEBonusCount = 0;
		TrophyCEDevRecordCount = 0;
		TrophyCEPriahnasCount = 0;
		TrophyCEOxygensCount = 0;
		TrophyCEMoleCount = 0;
		TrophyCECoinsOnLevelsCollected = 0;
	}

	/// <summary>
	/// Runs the parameterless constructor first via this(), so every property starts at its default
	/// before the saved values are read; only a value whose read is caught, as
	/// TrophyExpertDiffCount below, can keep that default. Each GetValue looks its entry up by
	/// name, so the read order here need not match the write order in GetObjectData.
	/// </summary>
	public TrophyData(SerializationInfo info, StreamingContext ctxt):this()
	{
		//Get the values from info and assign them to the appropriate properties
		TrophyBonusesUsed = (int) info.GetValue("TrophyBonusesUsed", typeof(int));
		// GetValue throws a SerializationException when the name is absent, and none of these
		// reads is guarded, so a stream lacking any of these keys fails the whole load. The (int)
		// cast needs the stored value to come back as an int.
		TrophyDevRecordCount = (int) info.GetValue("TrophyDevRecordCount", typeof(int));
		TrophyGoldCount = (int) info.GetValue("TrophyGoldCount", typeof(int));
		TrophyBonusCount = (int) info.GetValue("TrophyBonusCount", typeof(int));
		TrophyEarnedCount = (int) info.GetValue("TrophyEarnedCount", typeof(int));
		TrophyResourceCount = (int) info.GetValue("TrophyResourceCount", typeof(int));
		TrophyPlantCount = (int) info.GetValue("TrophyPlantCount", typeof(int));
		TrophyWateringCount = (int) info.GetValue("TrophyWateringCount", typeof(int));
		TrophyTrader = (int) info.GetValue("TrophyTrader", typeof(int));
		TrophyVillaUpgrades = (int) info.GetValue("TrophyVillaUpgrades", typeof(int));

		TrophySupplierCount = (int) info.GetValue("TrophySupplierCount", typeof(int));
		TrophyBuildingsCount = (int) info.GetValue("TrophyBuildingsCount", typeof(int));
		TrophyUpgradesCount = (int) info.GetValue("TrophyUpgradesCount", typeof(int));
		TrophyAltarCount = (int) info.GetValue("TrophyAltarCount", typeof(int));
		TrophyPierCount = (int) info.GetValue("TrophyPierCount", typeof(int));

		
		TrophyAnimalCount = (int) info.GetValue("TrophyAnimalCount", typeof(int));
		TrophyGlidershackCount = (int) info.GetValue("TrophyGlidershackCount", typeof(int));

		TrophyRubbleCount = (int) info.GetValue("TrophyRubbleCount", typeof(int));
		TrophyTNTCount = (int) info.GetValue("TrophyTNTCount", typeof(int));
		TrophyWatertankRefillCount = (int) info.GetValue("TrophyWatertankRefillCount", typeof(int));
		TrophySwitcherCount = (int) info.GetValue("TrophySwitcherCount", typeof(int));
		TrophyCoinsOnLevelsCollected = (int) info.GetValue("TrophyCoinsOnLevelsCollected", typeof(int));

		TrophyChestsCollectedA = (int) info.GetValue("TrophyChestsCollectedA", typeof(int));
		TrophyChestsCollectedB = (int) info.GetValue("TrophyChestsCollectedB", typeof(int));
		TrophyChestsCollectedC = (int) info.GetValue("TrophyChestsCollectedC", typeof(int));
		TrophyChestsCollectedD = (int) info.GetValue("TrophyChestsCollectedD", typeof(int));
		TrophyChestsCollectedE = (int) info.GetValue("TrophyChestsCollectedE", typeof(int));

		TrophyScorpionStingCount = (int) info.GetValue("TrophyScorpionStingCount", typeof(int));
		TrophyThiefModeCaught = (int) info.GetValue("TrophyThiefModeCaught", typeof(int));

		TrophyCoinFrenzyFriends = (int) info.GetValue("TrophyCoinFrenzyFriends", typeof(int));

		TrophyTimeCount = (int) info.GetValue("TrophyTimeCount", typeof(int));
		TrophyGhostCount = (int) info.GetValue("TrophyGhostCount", typeof(int));
		TrophyBurglarCount = (int) info.GetValue("TrophyBurglarCount", typeof(int));

		TrophySpecialLevelCount = (int) info.GetValue("TrophySpecialLevelCount", typeof(int));
		TrophyBoatshackCount = (int) info.GetValue("TrophyBoatshackCount", typeof(int));

		TrophyWaspCount = (int) info.GetValue("TrophyWaspCount", typeof(int));
		TrophyWorkerStandCount = (int) info.GetValue("TrophyWorkerStandCount", typeof(int));
		TrophyWorkbenchCount = (int) info.GetValue("TrophyWorkbenchCount", typeof(int));

		TrophyDiveCount = (int) info.GetValue("TrophyDiveCount", typeof(int));

		TrophyWeddingReadinesCount = (int) info.GetValue("TrophyWeddingReadinesCount", typeof(int));

		TrophyCoinsBuoysOnLevelsCollected = (int) info.GetValue("TrophyCoinsBuoysOnLevelsCollected", typeof(int));

		TrophyChestsCollectedAB= (int) info.GetValue("TrophyChestsCollectedAB", typeof(int));

		// The array is taken whole from the stream, discarding the seven-entry array made by
		// this(); if the stored entry is null the property ends up null.
		TrophyAllBonussUsed = (bool[]) info.GetValue("TrophyAllBonussUsed", typeof(bool[]));

		TrophyNicoleCount= (int) info.GetValue("TrophyNicoleCount", typeof(int));

		TrophyDecorativesCount = (int) info.GetValue("TrophyDecorativesCount", typeof(int));

		TrophyWolfCount = (int) info.GetValue("TrophyWolfCount", typeof(int));

		TrophyAnimalSucces = (int) info.GetValue("TrophyAnimalSucces", typeof(int));
		//Trophiees For Cristmas Event
		TrophyCEGoldCount = (int) info.GetValue("TrophyCEGoldCount", typeof(int));
		// Key strings must match GetObjectData letter for letter, including spellings such as
		// Priahnas, Baloons and Succes; changing a spelling on one side only makes loading of
		// existing saves throw.
		TrophyCEBonusCount = (int) info.GetValue("TrophyCEBonusCount", typeof(int));
		TrophyCEDevRecordCount = (int) info.GetValue("TrophyCEDevRecordCount", typeof(int));
		TrophyCEPriahnasCount = (int) info.GetValue("TrophyCEPriahnasCount", typeof(int));
		TrophyCEOxygensCount = (int) info.GetValue("TrophyCEOxygensCount", typeof(int));
		TrophyCEMoleCount = (int)info.GetValue("TrophyCEMoleCount", typeof(int));
		TrophyCECoinsOnLevelsCollected = (int)info.GetValue("TrophyCECoinsOnLevelsCollected", typeof(int));
		TrophyMoleCount = (int) info.GetValue("TrophyMoleCount", typeof(int));
		TrophyCoinsBaloonsOnLevelsCollected = (int) info.GetValue("TrophyCoinsBaloonsOnLevelsCollected", typeof(int));
		TrophyHuntFriends = (int) info.GetValue("TrophyHuntFriends", typeof(int));
		TrophyAutoHunterCount = (int) info.GetValue("TrophyAutoHunterCount", typeof(int));

		// This read alone is guarded: if the stream has no TrophyExpertDiffCount entry, the
		// exception is caught and the property keeps the zero set by this(), so saved data written
		// without that key still loads.
		try{
			TrophyExpertDiffCount = (int) info.GetValue("TrophyExpertDiffCount", typeof(int));
		}catch(Exception e){
			// The failure is only logged through Unity's Debug.Log, and construction still
			// completes normally.
			Debug.Log(e);
		}
	}

	//Properties

	public int TrophyBonusesUsed
	{
		get;
		set;
	}

	/// <summary>
	/// Every counter is a plain auto-property with a public setter and no clamping, so callers can
	/// set any int, including negative values; incrementing past int.MaxValue wraps in an unchecked
	/// context.
	/// </summary>
	public int TrophyGoldCount
	{
		get;
		set;
	}

	public int TrophyBonusCount
	{
		get;
		set;
	}
	public int TrophyDevRecordCount
	{
		get;
		set;
	}

	public int TrophyEarnedCount
	{
		get;
		set;
	}

	public int TrophyResourceCount
	{
		get;
		set;
	}

	public int TrophyPlantCount
	{
		get;
		set;
	}

	public int TrophyWateringCount
	{
		get;
		set;
	}

	public int TrophyTrader
	{
		get;
		set;
	}

	public int TrophyVillaUpgrades
	{
		get;
		set;
	}

	public int TrophyBuildingsCount
	{
		get;
		set;
	}

	public int TrophyUpgradesCount
	{
		get;
		set;
	}

	public int TrophyDecorativesCount {
		get;
		set;
	}

	public int TrophyAltarCount
	{
		get;
		set;
	}

	public int TrophyPierCount
	{
		get;
		set;
	}

	public int TrophyTimeCount
	{
		get;
		set;
	}

	public int TrophyGhostCount
	{
		get;
		set;
	}

	public int TrophyAnimalCount
	{
		get;
		set;
	}

	public int TrophyRubbleCount
	{
		get;
		set;
	}

	public int TrophyTNTCount
	{
		get;
		set;
	}

	public int TrophyWatertankRefillCount
	{
		get;
		set;
	}

	public int TrophySwitcherCount
	{
		get;
		set;
	}

	public int TrophyCoinsOnLevelsCollected
	{
		get;
		set;
	}

	public int TrophyChestsCollectedA
	{
		get;
		set;
	}
	public int TrophyChestsCollectedB
	{
		get;
		set;
	}
	public int TrophyChestsCollectedC
	{
		get;
		set;
	}
	public int TrophyChestsCollectedD
	{
		get;
		set;
	}
	public int TrophyChestsCollectedE
	{
		get;
		set;
	}

	public int TrophyScorpionStingCount
	{
		get;
		set;
	}

	public int TrophyThiefModeCaught
	{
		get;
		set;
	}

	public int TrophyCoinFrenzyFriends
	{
		get;
		set;
	}

	public int TrophyBurglarCount
	{
		get;
		set;
	}

	public int TrophySpecialLevelCount
	{
		get;
		set;
	}


	public int TrophyBoatshackCount
	{
		get;
		set;
	}

	public int TrophyGlidershackCount
	{
		get;
		set;
	}

	public int TrophySupplierCount
	{
		get;
		set;
	}

	public int TrophyWaspCount
	{
		get;
		set;
	}

	public int TrophyWorkerStandCount
	{
		get;
		set;
	}

	public int TrophyWorkbenchCount
	{
		get;
		set;
	}

	public int TrophyDiveCount
	{
		get;
		set;
	}

	/// <summary>
	/// Defaults to zero; unlike the other counters, a load tolerates its absence from the stream
	/// because of the guarded read in the deserializing constructor.
	/// </summary>
	public int TrophyExpertDiffCount
	{
		get;
		set;
	}

	public int TrophyWeddingReadinesCount
	{
		get;
		set;
	}

	public int TrophyCoinsBuoysOnLevelsCollected
	{
		get;
		set;
	}

	public int TrophyCoinsBaloonsOnLevelsCollected
	{
		get;
		set;
	}

	public int TrophyChestsCollectedAB
	{
		get;
		set;
	}
	
	
	/// <summary>
	/// Unlike the counters this is a reference: callers get the same array instance, so setting an
	/// element through the getter changes the stored flags directly.
	/// </summary>
	public bool[] TrophyAllBonussUsed
	{
		get;
		set;
	}

	public int TrophyNicoleCount
	{
		get;
		set;
	}
	
	public int TrophyWolfCount
	{
		get;
		set;
	}

	public int TrophyMoleCount
	{
		get;
		set;
	}

	public int TrophyHuntFriends
	{
		get;
		set;
	}

	public int TrophyAutoHunterCount
	{
		get;
		set;
	}

	public int TrophyAnimalSucces
	{
		get;
		set;
	}
	//tropehies for christmas event
	public int TrophyCEGoldCount
	{
		get;
		set;
	}

	public int TrophyCEBonusCount
	{
		get;
		set;
	}

	public int TrophyCEDevRecordCount
	{
		get;
		set;
	}

	public int TrophyCEPriahnasCount
	{
		get;
		set;
	}

	public int TrophyCEOxygensCount
	{
		get;
		set;
	}

	public int TrophyCEMoleCount
	{
		get;
		set;
	}

	public int TrophyCECoinsOnLevelsCollected
	{
		get;
		set;
	}


	//Methods
	public void GetObjectData(SerializationInfo info, StreamingContext context)
	{
		// Velue of bonuses used
		info.AddValue ("TrophyBonusesUsed", TrophyBonusesUsed);
		// Writes each property under its own name as a key; the set of names written matches the
		// set read by the deserializing constructor, so every value written here is restored on
		// load.
		info.AddValue ("TrophyGoldCount", TrophyGoldCount);
		info.AddValue ("TrophyBonusCount", TrophyBonusCount);
		info.AddValue ("TrophyDevRecordCount", TrophyDevRecordCount);
		info.AddValue ("TrophyEarnedCount", TrophyEarnedCount);
		info.AddValue ("TrophyResourceCount", TrophyResourceCount);
		info.AddValue ("TrophyPlantCount", TrophyPlantCount);
		info.AddValue ("TrophyWateringCount", TrophyWateringCount);
		info.AddValue ("TrophyTrader", TrophyTrader);
		info.AddValue ("TrophyVillaUpgrades", TrophyVillaUpgrades);
		info.AddValue ("TrophyBuildingsCount", TrophyBuildingsCount);
		info.AddValue ("TrophyUpgradesCount", TrophyUpgradesCount);
		info.AddValue ("TrophyGlidershackCount", TrophyGlidershackCount);
		info.AddValue ("TrophyAltarCount", TrophyAltarCount);
		info.AddValue ("TrophyPierCount", TrophyPierCount);
		info.AddValue ("TrophyTimeCount", TrophyTimeCount);
		info.AddValue ("TrophyGhostCount", TrophyGhostCount);
		info.AddValue ("TrophyAnimalCount", TrophyAnimalCount);
		info.AddValue ("TrophySupplierCount", TrophySupplierCount);
		info.AddValue ("TrophyRubbleCount", TrophyRubbleCount);
		info.AddValue ("TrophyTNTCount", TrophyTNTCount);
		info.AddValue ("TrophyWatertankRefillCount", TrophyWatertankRefillCount);
		info.AddValue ("TrophySwitcherCount", TrophySwitcherCount);
		info.AddValue ("TrophyCoinsOnLevelsCollected", TrophyCoinsOnLevelsCollected);
		info.AddValue ("TrophyChestsCollectedA", TrophyChestsCollectedA);
		info.AddValue ("TrophyChestsCollectedB", TrophyChestsCollectedB);
		info.AddValue ("TrophyChestsCollectedC", TrophyChestsCollectedC);
		info.AddValue ("TrophyChestsCollectedD", TrophyChestsCollectedD);
		info.AddValue ("TrophyChestsCollectedE", TrophyChestsCollectedE);
		info.AddValue ("TrophyScorpionStingCount", TrophyScorpionStingCount);
		info.AddValue ("TrophyThiefModeCaught", TrophyThiefModeCaught);
		info.AddValue ("TrophyCoinFrenzyFriends", TrophyCoinFrenzyFriends);
		info.AddValue ("TrophyBurglarCount", TrophyBurglarCount);
		info.AddValue ("TrophySpecialLevelCount", TrophySpecialLevelCount);
		info.AddValue ("TrophyBoatshackCount", TrophyBoatshackCount);

		info.AddValue ("TrophyWaspCount", TrophyWaspCount);
		info.AddValue ("TrophyWorkerStandCount", TrophyWorkerStandCount);
		info.AddValue ("TrophyWorkbenchCount", TrophyWorkbenchCount);
		info.AddValue ("TrophyDiveCount", TrophyDiveCount);
		info.AddValue ("TrophyWeddingReadinesCount", TrophyWeddingReadinesCount);
		info.AddValue ("TrophyCoinsBuoysOnLevelsCollected", TrophyCoinsBuoysOnLevelsCollected);
		info.AddValue ("TrophyChestsCollectedAB", TrophyChestsCollectedAB);
		// The array is added as a single value, so its length and contents are saved as they are
		// at this moment.
		info.AddValue ("TrophyAllBonussUsed", TrophyAllBonussUsed);
		info.AddValue ("TrophyNicoleCount", TrophyNicoleCount);
		info.AddValue ("TrophyMoleCount", TrophyMoleCount);
		info.AddValue ("TrophyCoinsBaloonsOnLevelsCollected", TrophyCoinsBaloonsOnLevelsCollected);
		info.AddValue ("TrophyHuntFriends", TrophyHuntFriends);
		info.AddValue ("TrophyAutoHunterCount", TrophyAutoHunterCount);
		info.AddValue ("TrophyDecorativesCount", TrophyDecorativesCount);
		info.AddValue ("TrophyWolfCount", TrophyWolfCount);
		info.AddValue ("TrophyAnimalSucces", TrophyAnimalSucces);

		//Trophies For Christmas Event
		info.AddValue ("TrophyCEGoldCount", TrophyCEGoldCount);
		// The Christmas-event counters go into the same SerializationInfo as the regular ones,
		// with no separate grouping or prefix beyond their names.
		info.AddValue ("TrophyCEBonusCount", TrophyCEBonusCount);
		info.AddValue ("TrophyCEDevRecordCount", TrophyCEDevRecordCount);
		info.AddValue ("TrophyCEPriahnasCount", TrophyCEPriahnasCount);
		info.AddValue ("TrophyCEOxygensCount", TrophyCEOxygensCount);
		info.AddValue ("TrophyCEMoleCount", TrophyCEMoleCount);
		info.AddValue ("TrophyCECoinsOnLevelsCollected", TrophyCECoinsOnLevelsCollected);
		// AddValue throws if the same name was already added to this SerializationInfo; this write
		// alone is wrapped, so such a failure is logged and GetObjectData returns normally without
		// that key in the stream.
		try{
			info.AddValue ("TrophyExpertDiffCount", TrophyExpertDiffCount);
		}catch(Exception e){
			Debug.Log(e);
		}
	}
}
