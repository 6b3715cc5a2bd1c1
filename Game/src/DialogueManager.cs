/*
 * Loads dialogue lines from a per-language spreadsheet into one table keyed by id, and serves them
 * by dialogue name and step number. The constructor calls Load, so the table is filled as soon as
 * the singleton exists. Calling Load again clears the table and refills it from Source. Rows from
 * every page go into the same table.
 */
using UnityEngine;
using System.Collections.Generic;

public class DialogueManager : Singleton<DialogueManager>
{
    protected Dictionary<string, DialogueData> _data = new Dictionary<string, DialogueData>();

    private DialogueManager()
    {
        Load();
    }

    // ---

    public class DialogueData
    {
        public bool Left;
        public string Character;
        public string Name;
        public string Dialogue;
        public string DialSpecial;
    }

    /// <summary>
    /// Read from the current language's folder, so reloading after a language change picks up new
    /// text.
    /// </summary>
    public string Source {
        get
        {
            return LangManager.Instance.LocalFolder + "/dialogueManager"; 
        }
    }

    /// <summary>
    /// Keys are the dialogue name with the step number appended; unlike the cutscene lookup, a
    /// missing key returns null.
    /// </summary>
    public DialogueData GetData(string dialogue, int action)
    {
        // For example, GetData("intro", 3) looks up the key "intro3".
        if (!_data.ContainsKey(dialogue + action.ToString()))
        {
            return null;
        }

        return _data[dialogue + action.ToString()];
    }

    public void printData()
    {
        foreach(KeyValuePair<string,DialogueData> item in _data)
        {
            Debug.Log(item);
        }
    }

    public void Load()
    {
        int emptyColCount = 0;

        _data.Clear();

        List<List<List<string>>> spreadsheet = Utils.ReadSpreadsheet(Source);

        // As with cutscenes, only the first row of the first page is skipped as a header.
        int skipRows = 1;
        int _spreadsheets = spreadsheet.Count;
        int _rows;

        // ---

        for (int page = 0; page < _spreadsheets; page++)
        {
            emptyColCount = 0;
            _rows = spreadsheet[page].Count;
            for (int row = 0; row < _rows; row++)
            {
                if (skipRows > 0) { skipRows--; }
                else
                {
                    // A row needs the id plus four cells; the fifth data cell, DialSpecial, is
                    // optional.
                    if (spreadsheet[page][row].Count < 5) { continue; }

                    int col = 0;
                    string id = spreadsheet[page][row][col++];
                    // A row with an empty id adds nothing to the table.
                    if (string.IsNullOrEmpty(id))
                    {
                        emptyColCount++;
                    }
                    else
                    {
                        emptyColCount = 0;
                        if (emptyColCount > 1) { break; }
                        // Cells after the id are read in order: side flag, character, name, text,
                        // then DialSpecial. DialSpecial is an empty string when the row stops at
                        // five cells.
                        DialogueData obj = new DialogueData()
                        {
                            Left = Utils.ToBool(spreadsheet[page][row][col++]),
                            Character = spreadsheet[page][row][col++],
                            Name = spreadsheet[page][row][col++],
                            Dialogue = spreadsheet[page][row][col++],
                            DialSpecial = col < spreadsheet[page][row].Count ? spreadsheet[page][row][col++] : ""
                        };

                        // If an id appears more than once, on any page, the first row read is kept
                        // instead of Add throwing.
                        if (!_data.ContainsKey(id))
                            _data.Add(id, obj);
                    }
                }
            }
        }
    }
}
