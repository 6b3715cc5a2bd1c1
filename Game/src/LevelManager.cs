/*
 * Reads per-level configuration rows from the config/levelManager spreadsheet into LevelData
 * records. Awake finds the row whose id equals the loaded scene name through getLevelData, which
 * re-reads the sheet and returns the first match. GetById serves from a cache that Load fills
 * lazily on the first call while the cache is empty. Both readers use only the first sheet, skip
 * its first row and map cells to fields in the same fixed order, so the two field lists must be
 * changed together.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class LevelManager : Singleton<LevelManager>
{
	/// <summary>
	/// One spreadsheet row. Cell positions are 0 id, 1 Soundtrack, 2-7 Head to HarderExpert, 8-12
	/// Goal, 13 BonusDesignGoal, 14 SpecialValue, 15-20 mana rates, 21-23 storage, 24-37 object
	/// levels, 38-42 water, 43-46 rewards, 47 DevScore, 48-51 events, 52-54 leaderboard ids, 55
	/// ChestType and 56 HasCoins.
	/// </summary>
	public class LevelData
	{
		public int Soundtrack;			// LevelSoundtrack
		
		// LevelInfo
		public string Head;
		public string Ambient;
		public string Time;
		public string Expert;
		public string HarderTime;
		public string HarderExpert;
		/// <summary>
		/// Always five entries, taken from cells 8 to 12 in column order.
		/// </summary>
		public string[] Goal;
		public string BonusDesignGoal;
		public string SpecialValue;
		
		// ManaRates
		public int WoodMana;
		public int SeedMana;
		public int ToolMana;
		public int RockMana;
		public int CashMana;
		public int WaterMana;
		
		// LevelStorage
		public string DefaultCreature;			// AvailableCreatures
		public string Prev;
		public string Next;
		
		// ObjectLevels		
		public int VanLev;			// CreatureVan
		/// <summary>
		/// Split on single spaces, so 'a b' gives two names. An empty cell gives one empty string,
		/// and a double space gives an empty entry between names.
		/// </summary>
		public string[] VanCharacters;	// EventManager ||MaxNumberOfCars<4?
		public int WoodStandLev;	// WoodStand
		public int SeedStandLev;	// SeedStand
		public int ToolStandLev; // ToolStand
		public int RockStandLev; // RockStand
		public int CashStandLev; // CashStand
		public int WaterStandLev; // WaterStand
		public int PierLev; // Pier initial level
		public int WorkerStandLev; // WorkerStand
		public int GeneralStandLev; // GeneralStand
		public string AvailablePlants; // AvailablePlants -> plants
		public int BlankStandLev; //BlankStand
		public string UnlockedBonuses; // AvailableBonuses
		
		// Water
		public bool HasWater;
		public string WaterBlend;		// Blend mode (combine, alpha)
		public string WaterPan;			// pan: top, top-left, left, right, top-right, bottom, bottom-left, bottom-right
		public string WaterTileSize; // tileSize: 128, 256, 512, 1024
		public string WaterAnimationSpeed;	// animSpeed
		
		// RewardPanel
		public float RewardBronze;
		public float RewardSilver;
		public float RewardGold;
		public int RewardBonus;
		
		public int DevScore; // LevelManager
		
		// EventManager
		public string IntroDialogue;	// cutscene
		public string OutroDialogue;	// happyEndingBegin
		public int VandalsMaxCount; // Event: Vandals |MaxNumberOfVandals
		public bool HappyEnd; // Event: TwistGroup |HappyEnding
		
		// leaderboard
		public string GoogleLeaderbordId;
		public string AmazonLeaderbordId;
		public string GameCenterLeaderbordId;

		// big chest
		public int ChestType;
		
		// pearls
		public bool HasCoins;
	}
	
	/// <summary>
	/// ChestType is stored as a plain int, so comparing it needs a cast. The values 1 and 2 match
	/// these members, and any other value matches none.
	/// </summary>
	public enum CHEST_TYPE
	{
		Silver = 1,
		Gold = 2,
	}

	private string m_LevelID;
	/// <summary>
	/// Set once in Awake, and null when no row matches the scene name.
	/// </summary>
	private LevelData m_CurrentLevel;

	public LevelData CurrentLevel { get { return m_CurrentLevel; } }
	public string LevelID { get { return m_LevelID; } }

	protected string _source = "config/levelManager";
	/// <summary>
	/// Cache for GetById, keyed by the row's first cell and empty until the first GetById call.
	/// </summary>
	protected Dictionary<string, LevelData> _data = new Dictionary<string, LevelData>();

	/// <summary>
	/// Uses the scene name as the level id, so each scene's name must equal the first cell of its
	/// row exactly, compared case-sensitively.
	/// </summary>
	public override void Awake()
	{
		this.tag = "LevelManager";
		
		m_LevelID = Application.loadedLevelName;
		m_CurrentLevel = getLevelData(m_LevelID);
	}

	public LevelData GetById(string id)
	{
		// An empty cache triggers a full Load, so a table with no usable rows is re-read on every
		// call.
		if (_data.Count == 0) Load();
		if (_data.ContainsKey(id)) return _data[id];
		return null;
	}

	/// <summary>
	/// Linear scan that reads the spreadsheet again on every call and does not touch the cache. It
	/// returns the first row whose id matches, or null.
	/// </summary>
	public LevelData getLevelData(string levelID)
	{
		List<List<List<string>>> spreadsheet = Utils.ReadSpreadsheet(_source);
		// Only the first row of the first sheet is skipped as a header.
		int spreadsheetOffset = 1;
		for (int j = 0, max = spreadsheet[0].Count; j < max; ++j)
		{
			if (spreadsheetOffset > 0) { spreadsheetOffset--; continue; }
			// Rows need at least 57 cells, one per field read below including the id; adding a
			// field means raising this count in both readers.
			if (spreadsheet[0][j].Count < 57) continue;
		
			int index = 0;
			
			// get level index name
			string id = spreadsheet[0][j][index++];
			// Unlike Load, an empty id here is just a non-match, not the end of the table.
			if (id != levelID) continue;
			
			// Object initializer members are assigned in written order, so each index++ reads the
			// next cell. Soundtrack gets cell 1, and HasCoins ends on cell 56.
			LevelData row = new LevelData
			{
				Soundtrack = Utils.ToInt(spreadsheet[0][j][index++], 0),
				
				// LevelInfo
				Head = spreadsheet[0][j][index++],
				Ambient = spreadsheet[0][j][index++],
				Time = spreadsheet[0][j][index++],
				Expert = spreadsheet[0][j][index++],
				HarderTime = spreadsheet[0][j][index++],
				HarderExpert = spreadsheet[0][j][index++],
				Goal = new string[]
				{
					spreadsheet[0][j][index++],
					spreadsheet[0][j][index++],
					spreadsheet[0][j][index++],
					spreadsheet[0][j][index++], 
					spreadsheet[0][j][index++], 
				},
				BonusDesignGoal = spreadsheet[0][j][index++],
				SpecialValue = spreadsheet[0][j][index++],
				
				// ManaRates
				WoodMana = Utils.ToInt(spreadsheet[0][j][index++], 0),
				SeedMana = Utils.ToInt(spreadsheet[0][j][index++], 0),
				ToolMana = Utils.ToInt(spreadsheet[0][j][index++], 0),
				RockMana = Utils.ToInt(spreadsheet[0][j][index++], 0),
				CashMana = Utils.ToInt(spreadsheet[0][j][index++], 0),
				WaterMana = Utils.ToInt(spreadsheet[0][j][index++], 0),
				
				// level storage
				DefaultCreature = spreadsheet[0][j][index++],
				Prev = spreadsheet[0][j][index++], 
				Next = spreadsheet[0][j][index++],
				
				// levels object
				VanLev = Utils.ToInt(spreadsheet[0][j][index++], 0),
				VanCharacters = spreadsheet[0][j][index++].Split(' '),
				WoodStandLev = Utils.ToInt(spreadsheet[0][j][index++], 0),
				SeedStandLev = Utils.ToInt(spreadsheet[0][j][index++], 0),
				ToolStandLev = Utils.ToInt(spreadsheet[0][j][index++], 0),
				RockStandLev = Utils.ToInt(spreadsheet[0][j][index++], 0),
				CashStandLev = Utils.ToInt(spreadsheet[0][j][index++], 0),
				WaterStandLev = Utils.ToInt(spreadsheet[0][j][index++], 0),
				PierLev = Utils.ToInt(spreadsheet[0][j][index++], 0),
				WorkerStandLev = Utils.ToInt(spreadsheet[0][j][index++], 0),
				GeneralStandLev = Utils.ToInt(spreadsheet[0][j][index++], 0),
				AvailablePlants = spreadsheet[0][j][index++],
				BlankStandLev = Utils.ToInt(spreadsheet[0][j][index++], 0),
				UnlockedBonuses = spreadsheet[0][j][index++],
				
				// water object
				HasWater = Utils.ToInt(spreadsheet[0][j][index++], 0) == 1,
				WaterBlend = spreadsheet[0][j][index++],
				WaterPan = spreadsheet[0][j][index++],
				WaterTileSize = spreadsheet[0][j][index++],
				WaterAnimationSpeed = spreadsheet[0][j][index++],
				
				// reward panel
				RewardBronze = Utils.ToFloat(spreadsheet[0][j][index++]),
				RewardSilver = Utils.ToFloat(spreadsheet[0][j][index++]),
				RewardGold = Utils.ToFloat(spreadsheet[0][j][index++]),
				RewardBonus = Utils.ToInt(spreadsheet[0][j][index++], 0),
				
				// devscore
				DevScore = Utils.ToInt(spreadsheet[0][j][index++], 0), 
				
				// Event Manager
				IntroDialogue = spreadsheet[0][j][index++],
				OutroDialogue = spreadsheet[0][j][index++],
				VandalsMaxCount = Utils.ToInt(spreadsheet[0][j][index++], 0),
				HappyEnd = Utils.ToBool(spreadsheet[0][j][index++]),

				// leaderboard
				GoogleLeaderbordId = spreadsheet[0][j][index++],
				AmazonLeaderbordId = spreadsheet[0][j][index++],
				GameCenterLeaderbordId = spreadsheet[0][j][index++],

				// big chest
				ChestType = Utils.ToInt(spreadsheet[0][j][index++], 0),
				
				// pearls
				HasCoins = Utils.ToInt(spreadsheet[0][j][index++], 0) == 1,
			};
			
			return row;
		}
		
		return null;
	} // LevelData

	/// <summary>
	/// Rebuilds the whole cache from the first sheet.
	/// </summary>
	private void Load()
	{
		_data.Clear();
		
		List<List<List<string>>> spreadsheet = Utils.ReadSpreadsheet(_source);
		
		int idx = 1;
		for (int j = 0, max = spreadsheet[0].Count; j < max; ++j)
		{
			if (idx > 0) { idx--; continue; }
			if (spreadsheet[0][j].Count < 57) continue;

			int index = 0;
			
			// get level index name
			string id = spreadsheet[0][j][index++];
			// An empty id ends the table, and later rows are ignored even if they are filled.
			if (id == string.Empty) break;
			
			LevelData row = new LevelData
			{
				Soundtrack = Utils.ToInt(spreadsheet[0][j][index++], 0),

				// LevelInfo
				Head = spreadsheet[0][j][index++],
				Ambient = spreadsheet[0][j][index++],
				Time = spreadsheet[0][j][index++],
				Expert = spreadsheet[0][j][index++],
				HarderTime = spreadsheet[0][j][index++],
				HarderExpert = spreadsheet[0][j][index++],
				Goal = new string[]
				{
					spreadsheet[0][j][index++],
					spreadsheet[0][j][index++],
					spreadsheet[0][j][index++],
					spreadsheet[0][j][index++], 
					spreadsheet[0][j][index++], 
				},
				BonusDesignGoal = spreadsheet[0][j][index++],
				SpecialValue = spreadsheet[0][j][index++],

				// ManaRates
				WoodMana = Utils.ToInt(spreadsheet[0][j][index++], 0),
				SeedMana = Utils.ToInt(spreadsheet[0][j][index++], 0),
				ToolMana = Utils.ToInt(spreadsheet[0][j][index++], 0),
				RockMana = Utils.ToInt(spreadsheet[0][j][index++], 0),
				CashMana = Utils.ToInt(spreadsheet[0][j][index++], 0),
				WaterMana = Utils.ToInt(spreadsheet[0][j][index++], 0),

				// level storage
				DefaultCreature = spreadsheet[0][j][index++],
				Prev = spreadsheet[0][j][index++], 
				Next = spreadsheet[0][j][index++],
				
				// levels object
				VanLev = Utils.ToInt(spreadsheet[0][j][index++], 0),
				VanCharacters = spreadsheet[0][j][index++].Split(' '),
				WoodStandLev = Utils.ToInt(spreadsheet[0][j][index++], 0),
				SeedStandLev = Utils.ToInt(spreadsheet[0][j][index++], 0),
				ToolStandLev = Utils.ToInt(spreadsheet[0][j][index++], 0),
				RockStandLev = Utils.ToInt(spreadsheet[0][j][index++], 0),
				CashStandLev = Utils.ToInt(spreadsheet[0][j][index++], 0),
				WaterStandLev = Utils.ToInt(spreadsheet[0][j][index++], 0),
				PierLev = Utils.ToInt(spreadsheet[0][j][index++], 0),
				WorkerStandLev = Utils.ToInt(spreadsheet[0][j][index++], 0),
				GeneralStandLev = Utils.ToInt(spreadsheet[0][j][index++], 0),
				AvailablePlants = spreadsheet[0][j][index++],
				BlankStandLev = Utils.ToInt(spreadsheet[0][j][index++], 0),
				UnlockedBonuses = spreadsheet[0][j][index++],

				// water object
				HasWater = Utils.ToInt(spreadsheet[0][j][index++], 0) == 1,
				WaterBlend = spreadsheet[0][j][index++],
				WaterPan = spreadsheet[0][j][index++],
				WaterTileSize = spreadsheet[0][j][index++],
				WaterAnimationSpeed = spreadsheet[0][j][index++],

				// reward panel
				RewardBronze = Utils.ToFloat(spreadsheet[0][j][index++]),
				RewardSilver = Utils.ToFloat(spreadsheet[0][j][index++]),
				RewardGold = Utils.ToFloat(spreadsheet[0][j][index++]),
				RewardBonus = Utils.ToInt(spreadsheet[0][j][index++], 0),
				
				// devscore
				DevScore = Utils.ToInt(spreadsheet[0][j][index++], 0), 

				// Event Manager
				IntroDialogue = spreadsheet[0][j][index++],
				OutroDialogue = spreadsheet[0][j][index++],
				VandalsMaxCount = Utils.ToInt(spreadsheet[0][j][index++], 0),
				HappyEnd = Utils.ToBool(spreadsheet[0][j][index++]),
				
				// leaderboard
				GoogleLeaderbordId = spreadsheet[0][j][index++],
				AmazonLeaderbordId = spreadsheet[0][j][index++],
				GameCenterLeaderbordId = spreadsheet[0][j][index++],

				// big chest
				ChestType = Utils.ToInt(spreadsheet[0][j][index++], 0),
				
				// pearls
				HasCoins = Utils.ToInt(spreadsheet[0][j][index++], 0) == 1,
			};
			
			// Dictionary.Add throws ArgumentException on a repeated id. The exception leaves Load,
			// and the cache keeps the rows added so far.
			_data.Add(id, row);
		}
	} // Load
}
