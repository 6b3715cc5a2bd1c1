/*
 * Loads guide entries, each an image name and a text, from a spreadsheet in the current language
 * folder and serves them by id. GetData returns null for unknown ids.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GuideManager : Singleton<GuideManager>
{
	public class GuideData
	{
		public string Image;
		public string Text;
	}

	protected Dictionary<string, GuideData> _data = new Dictionary<string, GuideData>();

	public string Source { get { return Singleton<LangManager>.Instance.LocalFolder + "/guideManager"; } }
	
	public override void Awake()
	{
		base.Awake();
		
		Load();
	}

	public GuideData GetData(string id)
	{
		if (!_data.ContainsKey(id)) return null;
		return _data[id];
	}

	public void Load()
	{
		_data.Clear();

		// The path comes from LangManager's folder at call time, so guide text only changes
		// language when Load runs again.
		List<List<List<string>>> spreadsheet = Utils.ReadSpreadsheet(Source);
		
		// Only the first row of the first sheet is skipped, because idx is not reset per sheet.
		int idx = 1;
		for (int i = 0, imax = spreadsheet.Count; i < imax; ++i)
		{
			for (int j = 0, jmax = spreadsheet[i].Count; j < jmax; ++j)
			{
				if (idx > 0) { idx--; continue; }
				if (spreadsheet[i][j].Count < 3) continue;

				string id = spreadsheet[i][j][0];
				// An empty id ends the current sheet, and reading resumes with the next sheet.
				if (String.IsNullOrEmpty(id)) break;
				GuideData row = new GuideData
				{
					Image = spreadsheet[i][j][1],
					Text = spreadsheet[i][j][2],
				};
				
				if (!_data.ContainsKey(id)) _data.Add(id, row);
			}
		}
	}
}
