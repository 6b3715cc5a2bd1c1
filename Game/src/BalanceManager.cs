/*
 * Loads game balance values from a six-sheet spreadsheet into lookup tables keyed by row id:
 * objects, creatures, resources, villa upgrades, bonuses and trophies. Awake calls Load, which
 * clears every table and parses each sheet row by row into small data classes. Load ends by
 * loading the work-effect prefabs that object rows name. Callers read entries through the ById
 * getters, which return null for unknown ids, or through properties that expose the dictionaries
 * themselves. InstantiateWorkEffect joins both halves: it parses an object's effect string and
 * clones the cached prefab for it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

[ExecuteInEditMode]
public class BalanceManager : Singleton<BalanceManager>
{
    /// <summary>
    /// Sheets of this spreadsheet are read by position: 0 objects, 1 creatures, 2 resources, 3
    /// villa upgrades, 4 bonuses, 5 trophies.
    /// </summary>
    protected string _source = "config/balanceManager";

    // ---

    protected Dictionary<string, ObjectData> _object = new Dictionary<string, ObjectData>();
    protected Dictionary<string, CreatureData> _creature = new Dictionary<string, CreatureData>();
    protected Dictionary<string, ResourceData> _resource = new Dictionary<string, ResourceData>();
    protected Dictionary<string, VillaData> _villa = new Dictionary<string, VillaData>();
    protected Dictionary<string, BonusData> _bonus = new Dictionary<string, BonusData>();
    protected Dictionary<string, TrophyData> _trophy = new Dictionary<string, TrophyData>();

    // ---

    public Dictionary<string, ObjectData> Object { get { return _object; } }
    public Dictionary<string, CreatureData> Creature { get { return _creature; } }
    public Dictionary<string, ResourceData> Resource { get { return _resource; } }
    public Dictionary<string, VillaData> Villa { get { return _villa; } }
    public Dictionary<string, BonusData> Bonus { get { return _bonus; } }
    public Dictionary<string, TrophyData> Trophy { get { return _trophy; } }

    /// <summary>
    /// An entry that names an earlier object in its base cell stores that object's instance, so
    /// several ids can share one ObjectData and a change through one shows under all.
    /// </summary>
    public class ObjectData
    {
        public string BaseId;
        public string GoalType;
        public string Type;
        public string SpecialTag;
        public string WorkAnim;
        public int DeadField;
        public int ActorCount;
        public string ActorTypes;
        public int Wood;
        public int Seed;
        public int Tool;
        public int Rock;
        public int Cash;
        public int CashBack;
        public int Time;
        public int Water;
        public int ScoreExtra;
        public int Tnt;
        public int Oxygen;
        public int WorkTime;
        public string CashSpawn;
        public string SpawnType;
        public string WorkEffect;

        public int Score;
        public float IndicatorWidthSizeMod;
        public Vector3 IndicatorOffset;
    }

    public class CreatureData
    {
        public string Behaviors;
        public int Speed;
        public string SpawnType;
        public float ActionChance;
        public float FastWorkMod;

        /// <summary>
        /// Splits Behaviors on single spaces and picks one token at random; Range with ints
        /// excludes the upper bound, so "walk idle" yields index 0 or 1 with equal chance.
        /// </summary>
        public string RandomBehavior
        {
            get
            {
                string[] b = Behaviors.Split(' ');
                return b[UnityEngine.Random.Range(0, b.Length)];
            }
        }
    }

    public class ResourceData
    {
        public string Color;
        public int MinTime;
        public int MaxTime;
    }

    public class VillaData
    {
        public int UpgradeCost;
        public bool UpgradeDefaultVisibility;
        public string UpgradeRequirement;
        public string UpgradeHideLayers;
        public bool UpgradeIsChoice;
        public int[] UpgradeChoiceList;
        public string[] UpgradeControlling;
        public Vector3? UpgradeIconPosition;
        public string UpgradeChoiceImage;
        public string UpgradeShortID;
        public bool UpgradeWeddingReadiness;
        public float UpgradeCostumChoiceRadius;
    }

    public class BonusData
    {
        public int Duration;
        public int Cooldown;
        public float Modifier;
    }

    public class TrophyData
    {
        public string TrophyRealID;
        public string TrophyVariableName;
        public int TrophyForBronze;
        public int TrophyForSilver;
        public int TrophyForGold;
        public string GameCenterId;
        public string GameCircleId;
        public string GoogleId;
    }

    /// <summary>
    /// Tables are filled here, so they are ready once Awake has run; with ExecuteInEditMode this
    /// also happens in the editor.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        tag = "BalanceManager";

        Load();
        gameObject.hideFlags = HideFlags.None;
    }

    //---

    public ObjectData GetObjectById(string id)
    {
        // Unknown ids give null instead of throwing; the other ById getters work the same way. A
        // null id throws ArgumentNullException from the dictionary.
        if (_object.ContainsKey(id) == true)
            return _object[id];

        return null;
    }

    //---

    public CreatureData GetCreatureById(string id)
    {
        if (_creature.ContainsKey(id) == true)
            return _creature[id];

        return null;
    }

    //---

    public ResourceData GetResourceById(string id)
    {
        if (_resource.ContainsKey(id) == true)
            return _resource[id];

        return null;
    }

    //---

    public VillaData GetVillaById(string id)
    {
        if (_villa.ContainsKey(id) == true)
            return _villa[id];

        return null;
    }

    public VillaData GetVillaData(GameObject gameObject)
    {
        // Villa keys are stored lowercased, so a GameObject named "Gazebo_2" finds the row whose
        // id is "gazebo_2" or "GAZEBO_2".
        return GetVillaById(gameObject.name.ToLower());
    }

    //---

    public BonusData GetBonusById(string id)
    {
        if (_bonus.ContainsKey(id) == true)
            return _bonus[id];

        return null;
    }

    public TrophyData GetTrophyById(string id)
    {
        if (_trophy.ContainsKey(id) == true)
            return _trophy[id];

        return null;
    }

    public TrophyData GetTrophyByRealId(string realId)
    {
        // Linear scan over all trophies comparing the second-column id; null when none matches.
        foreach (KeyValuePair<string, TrophyData> keyValue in _trophy)
        {
            if (keyValue.Value.TrophyRealID == realId)
                return keyValue.Value;
        }
        return null;
    }

    //---

    public void Load()
    {
        // Clearing first lets Load run again without Add throwing on ids kept from the previous
        // read.
        _object.Clear();
        _creature.Clear();
        _resource.Clear();
        _villa.Clear();
        _bonus.Clear();
        _trophy.Clear();

        // The result is indexed by sheet, then row, then cell.
        List<List<List<string>>> spreadsheet = Utils.ReadSpreadsheet(_source);

        // ---

        int skipRows = 1;
        int _rows = spreadsheet[0].Count;

        // Each sheet's first row is a header, and the skipRows countdown drops it.
        for (int row = 0; row < _rows; row++)
        {
            if (skipRows > 0)
            {
                skipRows--;
                continue;
            }

            if (spreadsheet[0][row].Count < 2)
                continue;

            int col = 0;

            string id = spreadsheet[0][row][col++];

            // Blank object ids are skipped and reading goes on, while the other sheets stop at
            // their first blank id.
            if (id == string.Empty)
                continue;

            // ---

            string baseId = (col >= spreadsheet[0][row].Count) ? string.Empty : spreadsheet[0][row][col];
            // A base is found only if its row came earlier, since _object holds just the rows read
            // so far; an unknown or absent base leaves obj null, so the row must carry its own
            // data.
            ObjectData obj = null;

            if (baseId != string.Empty)
                obj = GetObjectById(baseId);

            // Moves past the base cell so the row's own data always starts at index 2.
            col++;

            // A row with no usable base needs at least 27 cells to build its own data, or it is
            // dropped without a message.
            if (obj == null && spreadsheet[0][row].Count >= 27)
            {
                // Cells 2 to 26 map in field order, from GoalType at 2 to IndicatorOffset at 26;
                // BaseId is the row's own id, whereas a row reusing a base keeps the base's
                // BaseId.
                obj = new ObjectData()
                {
                    BaseId = id,
                    GoalType = spreadsheet[0][row][col++],
                    Type = spreadsheet[0][row][col++],
                    SpecialTag = spreadsheet[0][row][col++],
                    WorkAnim = spreadsheet[0][row][col++],
                    DeadField = Utils.ToInt(spreadsheet[0][row][col++]),
                    ActorCount = Utils.ToInt(spreadsheet[0][row][col++]),
                    ActorTypes = spreadsheet[0][row][col++],
                    Wood = Utils.ToInt(spreadsheet[0][row][col++]),
                    Seed = Utils.ToInt(spreadsheet[0][row][col++]),
                    Tool = Utils.ToInt(spreadsheet[0][row][col++]),
                    Rock = Utils.ToInt(spreadsheet[0][row][col++]),
                    Cash = Utils.ToInt(spreadsheet[0][row][col++]),
                    CashBack = Utils.ToInt(spreadsheet[0][row][col++]),
                    Time = Utils.ToInt(spreadsheet[0][row][col++]),
                    Water = Utils.ToInt(spreadsheet[0][row][col++]),
                    ScoreExtra = Utils.ToInt(spreadsheet[0][row][col++]),
                    Tnt = Utils.ToInt(spreadsheet[0][row][col++]),
                    Oxygen = Utils.ToInt(spreadsheet[0][row][col++]),
                    WorkTime = Utils.ToInt(spreadsheet[0][row][col++]),
                    CashSpawn = spreadsheet[0][row][col++],
                    SpawnType = spreadsheet[0][row][col++],
                    WorkEffect = spreadsheet[0][row][col++],
                    Score = Utils.ToInt(spreadsheet[0][row][col++]),
                    IndicatorWidthSizeMod = Utils.ToFloat(spreadsheet[0][row][col++]),
                    IndicatorOffset = Utils.ToVector3(spreadsheet[0][row][col])
                };
            }

            // Add throws on a repeated id, which ends Load with the later sheets unread and no
            // work effects loaded.
            if (obj != null)
                _object.Add(id, obj);
        }

        // ---

        skipRows = 1;
        _rows = spreadsheet[1].Count;

        for (int row = 0; row < _rows; row++)
        {
            if (skipRows > 0)
            {
                skipRows--;
                continue;
            }

            // FastWorkMod reads index 5, so a creature row needs 6
            // cells.
            if (spreadsheet[1][row].Count < 6)
                continue;

            string id = spreadsheet[1][row][0];

            // An empty id ends this sheet and later rows are not read; the resource, villa, bonus
            // and trophy sheets do the same.
            if (id == string.Empty)
                break;

            CreatureData obj = new CreatureData()
            {
                Behaviors = spreadsheet[1][row][1],
                Speed = Utils.ToInt(spreadsheet[1][row][2]),
                SpawnType = spreadsheet[1][row][3],
                ActionChance = Utils.ToFloat(spreadsheet[1][row][4]),
                FastWorkMod = Utils.ToFloat(spreadsheet[1][row][5])
            };

            _creature.Add(id, obj);
        }

        // ---

        skipRows = 1;
        _rows = spreadsheet[2].Count;

        for (int row = 0; row < _rows; row++)
        {
            if (skipRows > 0)
            {
                skipRows--;
                continue;
            }

            // A resource row uses cells 0 to 3.
            if (spreadsheet[2][row].Count < 4)
                continue;

            string id = spreadsheet[2][row][0];

            if (id == string.Empty)
                break;

            ResourceData obj = new ResourceData()
            {
                Color = spreadsheet[2][row][1],
                MinTime = Utils.ToInt(spreadsheet[2][row][2]),
                MaxTime = Utils.ToInt(spreadsheet[2][row][3])
            };

            _resource.Add(id, obj);
        }

        // ---

        skipRows = 1;
        _rows = spreadsheet[3].Count;

        for (int row = 0; row < _rows; row++)
        {
            if (skipRows > 0)
            {
                skipRows--;
                continue;
            }

            if (spreadsheet[3][row].Count < 13)
                continue;

            string id = spreadsheet[3][row][0];

            if (id == string.Empty)
                break;

            // col runs from 1 to 7 with post-increment and ends at 8; the pre-increments then read
            // 9, 10, 11 and 12, passing over cell 8, which holds the icon position handled below.
            // This is why a villa row needs 13 cells.
            int col = 1;

            VillaData obj = new VillaData()
            {
                UpgradeCost = Utils.ToInt(spreadsheet[3][row][col++]),
                UpgradeDefaultVisibility = Utils.ToBool(spreadsheet[3][row][col++]),
                UpgradeRequirement = spreadsheet[3][row][col++],
                UpgradeHideLayers = spreadsheet[3][row][col++],
                UpgradeIsChoice = Utils.ToBool(spreadsheet[3][row][col++]),
                UpgradeChoiceList = spreadsheet[3][row][col++].Split(' ').Select(x => Utils.ToInt(x)).ToArray(),
                UpgradeControlling = spreadsheet[3][row][col++].Split(' '),
                UpgradeChoiceImage = spreadsheet[3][row][++col],
                UpgradeShortID = spreadsheet[3][row][++col],
                UpgradeWeddingReadiness = Utils.ToBool(spreadsheet[3][row][++col]),
                UpgradeCostumChoiceRadius = Utils.ToFloat(spreadsheet[3][row][++col])
            };

            // An empty cell 8 leaves UpgradeIconPosition null, so callers can tell a missing
            // position from one at the origin.
            if (!String.IsNullOrEmpty(spreadsheet[3][row][8]))
            {
                obj.UpgradeIconPosition = Utils.ToVector3(spreadsheet[3][row][8]);
            }

            // Lowercased so GetVillaData can match GameObject names without regard to case; two
            // ids that differ only by case collide here and Add throws.
            _villa.Add(id.ToLower(), obj);
        }

        // ---

        skipRows = 1;
        _rows = spreadsheet[4].Count;

        for (int row = 0; row < _rows; row++)
        {
            if (skipRows > 0)
            {
                skipRows--;
                continue;
            }

            // A bonus row uses cells 0 to 3.
            if (spreadsheet[4][row].Count < 4)
                continue;

            string id = spreadsheet[4][row][0];

            if (id == string.Empty)
                break;

            BonusData obj = new BonusData()
            {
                Duration = Utils.ToInt(spreadsheet[4][row][1]),
                Cooldown = Utils.ToInt(spreadsheet[4][row][2]),
                Modifier = Utils.ToFloat(spreadsheet[4][row][3])
            };

            _bonus.Add(id, obj);
        }

        // ---

        skipRows = 1;
        _rows = spreadsheet[5].Count;

        for (int row = 0; row < _rows; row++)
        {
            if (skipRows > 0)
            {
                skipRows--;
                continue;
            }

            // A trophy row is read up to index 8, so it needs 9 cells.
            if (spreadsheet[5][row].Count < 9)
                continue;

            string id = spreadsheet[5][row][0];

            if (id == string.Empty)
                break;

            // Trophy fields take cells 1 to 8 in declaration order.
            int col = 1;

            TrophyData obj = new TrophyData()
            {
                TrophyRealID = spreadsheet[5][row][col++],
                TrophyVariableName = spreadsheet[5][row][col++],
                TrophyForBronze = Utils.ToInt(spreadsheet[5][row][col++]),
                TrophyForSilver = Utils.ToInt(spreadsheet[5][row][col++]),
                TrophyForGold = Utils.ToInt(spreadsheet[5][row][col++]),
                GameCenterId = spreadsheet[5][row][col++],
                GameCircleId = spreadsheet[5][row][col++],
                GoogleId = spreadsheet[5][row][col++]
            };

            _trophy.Add(id, obj);
        }

        // Runs last because it reads the WorkEffect strings of the freshly filled object table.
        LoadWorkEffects();
    }

    /// <summary>
    /// Returns each distinct effect name once, in table order. The name is the first
    /// space-separated token of WorkEffect, so "dust 2 2" and "dust 1 1" give the single entry
    /// "dust". Objects sharing a base instance repeat the same string and add nothing new.
    /// </summary>
    public List<string> EnumerateWorkEffectNames()
    {
        List<string> workFxs = new List<string>();

        foreach(var item in _object)
        {
            // Skipping unspecified FX
            if (string.IsNullOrEmpty(item.Value.WorkEffect))
                continue;

            WorkEffectData workFx = new WorkEffectData(item.Value.WorkEffect);

            if (workFxs.Contains(workFx.Name) == false)
            {
                workFxs.Add(workFx.Name);
            }
        }

        return workFxs;
    }

    /// <summary>
    /// Prefab cache keyed by effect name and rebuilt by LoadWorkEffects on every Load; it holds
    /// only names whose prefab loaded.
    /// </summary>
    private Dictionary<string, GameObject> _workEffects = new Dictionary<string, GameObject>();

    private void LoadWorkEffects()
    {
        _workEffects.Clear();

        List<string> workFxs = BalanceManager.Instance.EnumerateWorkEffectNames();
        List<string> failed = new List<string>();

        foreach(var workFx in workFxs)
        {
            // Each name is looked up as a prefab under this Resources folder; a miss returns null.
            GameObject obj = Resources.Load<GameObject>("game/assets/common/fx/" + workFx);

            if (obj == null)
            {
                failed.Add(workFx);
            }
            else
            {
                _workEffects[workFx] = obj;
            }
        }

        // Misses are gathered into one error line, e.g. "BalanceMgr: Could not load following FXs:
        // dust, spark".
        if (failed.Count > 0)
        {
            string log = "BalanceMgr: Could not load following FXs: " + failed[0];

            for(int i = 1; i < failed.Count; i ++)
            {
                log += ", " + failed[i];
            }
            Debug.LogError(log);
        }
    }

    /// <summary>
    /// Parsed form of an object's WorkEffect string, whose fields are separated by spaces: name,
    /// size x and y, offset x and y, and an animation flag.
    /// </summary>
    public class WorkEffectData
    {
        public bool AnimationBased;
        public string Name = string.Empty;
        public Vector2 Size = Vector2.zero;
        public Vector2 Offset = Vector2.zero;

        public GameObject Effect = null;

        public WorkEffectData(string str)
        {
            // RemoveEmptyEntries lets runs of spaces act as one separator. Fields missing from the
            // end keep their defaults, e.g. "spark 2 1" gives Name spark, Size (2, 1), Offset zero
            // and AnimationBased false; an empty string leaves Name empty.
            string[] split = str.Split(new string[1]{ " " }, System.StringSplitOptions.RemoveEmptyEntries);

            if (split.Length >= 1)
                Name = split[0];

            if (split.Length >= 2)
                Size.x = Utils.ToFloat(split[1]);

            if (split.Length >= 3)
                Size.y = Utils.ToFloat(split[2]);


            if (split.Length >= 4)
                Offset.x = Utils.ToFloat(split[3]);

            if (split.Length >= 5)
                Offset.y = Utils.ToFloat(split[4]);

            if (split.Length >= 6)
                AnimationBased = Utils.ToBool(split[5]);

        }

        /// <summary>
        /// True when no name was parsed, such as for an empty or all-space string.
        /// </summary>
        public bool Empty { get { return string.IsNullOrEmpty(Name); } }

        /// <summary>
        /// Writes the fields back in parse order, with AnimationBased as 1 or 0.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} {1} {2} {3} {4} {5}", Name, Size.x, Size.y, Offset.x, Offset.y, AnimationBased ? "1" : "0");
        }
    }

    /// <summary>
    /// Returns null when the id is unknown or has no effect string. Otherwise it returns parsed
    /// data whose Effect is a fresh clone of the cached prefab, or null when that prefab failed to
    /// load. Each call makes a new clone, and the caller owns it.
    /// </summary>
    public WorkEffectData InstantiateWorkEffect(string id)
    {
        if (_object.ContainsKey(id) && !string.IsNullOrEmpty(_object[id].WorkEffect))
        {
            WorkEffectData data = new WorkEffectData(_object[id].WorkEffect);

            if (_workEffects.ContainsKey(data.Name))
            {
                data.Effect = Instantiate(_workEffects[data.Name]) as GameObject;

                if (data.Effect != null)
                {
                    // The clone is renamed with an FX_ prefix, replacing Unity's "(Clone)" suffix.
                    data.Effect.name = "FX_" + data.Name;
                }
            }

            return data;
        }

        return null;
    }

}
