/*
 * Maps certain level ids to the cutscene that follows them, and loads the steps of every cutscene
 * from a spreadsheet. Each step is keyed by cutscene name plus step number and holds an action,
 * its parameters and a delay; GetData looks steps up by that composite key.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class CutsceneManager : Singleton<CutsceneManager>
{
    /// <summary>
    /// GetLevel works backwards through this map, e.g. "CutTwo" gives "b09", and an unknown name
    /// gives null.
    /// </summary>
    private static Dictionary<string, string> m_CutsceneAfterLevel = new Dictionary<string, string> { 
        { "a06", "CutOne" }, { "b09", "CutTwo" }, { "c09", "CutThree" }, { "d10", "CutFour" }, { "e09", "CutOutro" }, { "x08", "CutCEOutro"} };
    protected string _source = "config/cutsceneManager";
    protected Dictionary<string, CutsceneData> _data = new Dictionary<string, CutsceneData>();

    /// <summary>
    /// Load runs in the constructor, so the steps exist before any call.
    /// </summary>
    private CutsceneManager()
    {
        Load();
    }

    // ---

    public class CutsceneData
    {
        public string Action;
        public string Params;
        public float Delay;
    }

    public CutsceneData GetData(string cutscene, int action)
    {
        Debug.Log(cutscene+action);
        // The key is the name followed by the number, e.g. "CutOne" and 3 give "CutOne3"; an
        // unknown key throws KeyNotFoundException.
        return _data[cutscene + action.ToString()];
    }

    public string GetLevelCutscene(string level)
    {
        if(m_CutsceneAfterLevel.ContainsKey(level))
        {
            return m_CutsceneAfterLevel[level];
        }
        else
        {
            return null;
        }
    }

    public string GetLevel(string cutscene)
    {
        return m_CutsceneAfterLevel.FirstOrDefault(x => x.Value == cutscene).Key;
       
    }

    public void Load()
    {
        _data.Clear();

        List<List<List<string>>> spreadsheet = Utils.ReadSpreadsheet(_source);

        // skipRows is set once, outside the sheet loop, so only the first row of the first sheet
        // is skipped as a header.
        int skipRows = 1;
        int _spreadsheets = spreadsheet.Count;
        int _rows;

        // ---

        for (int page = 0; page < _spreadsheets; page++)
        {
            _rows = spreadsheet[page].Count;

            for (int row = 0; row < _rows; row++)
            {
                if (skipRows > 0) { skipRows--; }
                else
                {
                    if (spreadsheet[page][row].Count < 4) { continue; }

                    int col = 0;
                    string id = spreadsheet[page][row][col++];
                    // An empty id ends only the current sheet; the next sheet is still read.
                    if (string.IsNullOrEmpty(id)) { break; }

                    CutsceneData obj = new CutsceneData()
                    {
                        Action = spreadsheet[page][row][col++],
                        Params = spreadsheet[page][row][col++],
                        Delay = Utils.ToFloat(spreadsheet[page][row][col++]),
                    };
                    // When an id repeats, the first row read wins.
                    if (!_data.ContainsKey(id))
                        _data.Add(id, obj);
                }
            }
        }
    }
}
