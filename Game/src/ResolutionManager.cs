/*
 * Builds the list of offered screen resolutions and applies a requested size and fullscreen state
 * through a polled state machine. Awake filters Screen.resolutions down to the listed sizes, keeps
 * one aspect family plus 4:3, sorts it and hands it to SettingsMenu. SetNewResolution stores
 * targets and starts the machine; Update then, every half second of unscaled time, samples the
 * screen and moves from changing size to toggling fullscreen to Idle, calling Screen.SetResolution
 * at most once per step and waiting until the sampled values match.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ResolutionManager : Singleton<ResolutionManager>
{
	public List<Resolution> m_ChosenResolutionList;

	/// <summary>
	/// Prepare states call Screen.SetResolution when the screen differs from the target; the
	/// matching active states only wait for it to catch up.
	/// </summary>
	private enum ScreenModes
	{
		Idle = 0,
		PrepareToChangeSize = 1,
		ChangingSize = 2,
		PrepareToToggleFullscreen = 3,
		ToggleFullScreen = 4,
	}
	
	private ScreenModes m_ScreenMode;
	
	/// <summary>
	/// Requested values, set by SetNewResolution and compared against the samples below.
	/// </summary>
	private int m_TargetScreenWidth;
	private int m_TargetScreenHight;
	private bool m_TargetFullScreen;
	
	/// <summary>
	/// Screen values sampled on each poll; Awake seeds them.
	/// </summary>
	private int m_ScreenWidth;
	private int m_ScreenHight;
	private bool m_Fullscreen;
	
	private Vector2[] ResolutionList_4x3 = new Vector2[]
	{
		new Vector2(1024,768),
	};

	private Vector2[] ResolutionList_16x9 = new Vector2[]
	{
		new Vector2(1366,768),
		new Vector2(1920,1080),
	};

	private Vector2[] ResolutionList_16x10 = new Vector2[]
	{
		new Vector2(1280,800),
		new Vector2(1680,1050),
	};

	private Vector2[] ResolutionList_Retina = new Vector2[]
	{
		new Vector2(2560,1600),
		new Vector2(2880,1800),
	};


	private float m_TimeSinceLastCheck;
	private float m_CheckInterval = 0.5f;
	
	public override void Awake()
	{
		base.Awake();
		CreateResolutionList();
		m_ScreenMode = ScreenModes.Idle;
		this.m_ScreenHight = Screen.height;
		this.m_ScreenWidth = Screen.width;
		this.m_Fullscreen = Screen.fullScreen;
		

	}
	
	/// <summary>
	/// The timer runs only while a change is pending and resets after each poll. When
	/// CheckResolution finds the size already right it switches to PrepareToToggleFullscreen, so
	/// the second test runs CheckFullscreen in the same poll with the same samples.
	/// </summary>
	public void Update()
	{
		if (m_ScreenMode == ScreenModes.Idle)
		{
			return;
		}
		m_TimeSinceLastCheck+=Time.unscaledDeltaTime;
		
		if (m_TimeSinceLastCheck > m_CheckInterval)
		{
			this.m_ScreenWidth = Screen.width;
			this.m_ScreenHight = Screen.height;
			this.m_Fullscreen = Screen.fullScreen;
			
			if (m_ScreenMode == ScreenModes.PrepareToChangeSize || m_ScreenMode == ScreenModes.ChangingSize)
			{
				CheckResolution();
			}
			
			if (m_ScreenMode == ScreenModes.PrepareToToggleFullscreen || m_ScreenMode == ScreenModes.ToggleFullScreen)
			{
				CheckFullscreen();
			}
			
			m_TimeSinceLastCheck = 0.0f;
		}
	}
	
	private void CheckResolution()
	{
		// If Screen never reports the target size, the mode stays ChangingSize and polling goes
		// on.
		if (m_ScreenWidth != m_TargetScreenWidth || m_ScreenHight != m_TargetScreenHight)
		{
			if (m_ScreenMode != ScreenModes.ChangingSize)
			{
				// The target fullscreen flag is passed too, so one call may settle both steps and
				// CheckFullscreen then goes straight to Idle.
				Screen.SetResolution(m_TargetScreenWidth, m_TargetScreenHight, m_TargetFullScreen);
			}
			m_ScreenMode = ScreenModes.ChangingSize;
		}
		else
		{
			m_ScreenMode = ScreenModes.PrepareToToggleFullscreen;
		}
	}
	
	private void CheckFullscreen()
	{
		if (m_Fullscreen != m_TargetFullScreen)
		{
			if (m_ScreenMode != ScreenModes.ToggleFullScreen)
			{
				Screen.SetResolution(m_TargetScreenWidth, m_TargetScreenHight, m_TargetFullScreen);
			}
			m_ScreenMode = ScreenModes.ToggleFullScreen;
		}
		else
		{
			m_ScreenMode = ScreenModes.Idle;
		}
	}

	private void CreateResolutionList()
	{
		// Any entry whose width and height match a listed size is kept, whatever its other fields,
		// so one size can appear more than once.
		Resolution[] allResolutions = Screen.resolutions;
		m_ChosenResolutionList = new List<Resolution>();

		foreach(Resolution res in allResolutions)
		{
			Vector2 resVector = new Vector2(res.width, res.height);
			if(ResolutionList_16x9.Contains(resVector))
			{
				m_ChosenResolutionList.Add(res);
			}
			else if(ResolutionList_16x10.Contains(resVector))
			{
				m_ChosenResolutionList.Add(res);
			}
			else if(ResolutionList_Retina.Contains(resVector))
			{
				m_ChosenResolutionList.Add(res);
			}
			else if(ResolutionList_4x3.Contains(resVector))
			{
				m_ChosenResolutionList.Add(res);
			}
		}

		CleanChosenResolutions();

		// Sorting by width then height puts the widest entry last, which GetBestResolution takes
		// as the default.
		m_ChosenResolutionList = m_ChosenResolutionList.OrderBy(x => x.width).ThenBy(y => y.height).ToList();
		SettingsMenu.ResolutionList = m_ChosenResolutionList;
	}

	/// <summary>
	/// Keeps only the family (16:9, 16:10 or Retina) with the most entries, ties favoring 16:9 and
	/// then 16:10; 4:3 entries are never removed. For example 1366x768, 1920x1080 and 1680x1050
	/// count 2, 1 and 0, so 1680x1050 is dropped. With all counts zero the 16:9 branch is taken and
	/// nothing is removed.
	/// </summary>
	private void CleanChosenResolutions()
	{
		int num169 = 0;
		int num1610 = 0;
		int numRetina = 0;
		
		foreach(Resolution res in m_ChosenResolutionList)
		{
			Vector2 resVector = new Vector2(res.width, res.height);
			if(ResolutionList_16x9.Contains(resVector))
			{
				num169++;
			}
			
			if(ResolutionList_16x10.Contains(resVector))
			{
				num1610++;
			}
			
			if(ResolutionList_Retina.Contains(resVector))
			{
				numRetina++;
			}
		}

		// Iterating backwards keeps RemoveAt from shifting entries not yet visited.
		for(int i = m_ChosenResolutionList.Count-1; i >= 0; i--)
		{			
			Vector2 res = new Vector2(m_ChosenResolutionList[i].width, m_ChosenResolutionList[i].height);
			if(num169 >= num1610 && num169 >= numRetina)
			{
				if(ResolutionList_16x10.Contains(res) || ResolutionList_Retina.Contains(res))
				{
					m_ChosenResolutionList.RemoveAt(i);
				}
				continue;
			}

			if(num1610 >= num169 && num1610 >= numRetina)
			{
				if(ResolutionList_16x9.Contains(res) || ResolutionList_Retina.Contains(res))
				{
					m_ChosenResolutionList.RemoveAt(i);
				}
				continue;
			}

			if(numRetina >= num169 && numRetina >= num1610)
			{
				if(ResolutionList_16x9.Contains(res) || ResolutionList_16x10.Contains(res))
				{
					m_ChosenResolutionList.RemoveAt(i);
				}
				continue;
			}
		}
	}

	private Resolution CreateResolution(int width, int height)
	{
		Resolution res = new Resolution();
		res.width = width;
		res.height = height;
		return res;
	}

	/// <summary>
	/// Falls back to 1366x768 when no listed resolution was found.
	/// </summary>
	private Vector2 GetBestResolution()
	{
		if(m_ChosenResolutionList.Count == 0)
		{
			return ResolutionList_16x9[0];
		}
		Resolution chosenRes = m_ChosenResolutionList[m_ChosenResolutionList.Count-1];
		Vector2 vRes = new Vector2(chosenRes.width, chosenRes.height);
		return vRes;
	}
			
	/// <summary>
	/// A zero width or height is replaced by that part of the best resolution. Windowed requests
	/// are adjusted by CheckCustomWindowedResoulutions before the machine starts.
	/// </summary>
	public void SetNewResolution(int x = 0, int y = 0, bool fullscreen = true)
	{
		if(x == 0)
		{
			x = (int)GetBestResolution().x;
		}

		if(y == 0)
		{
			y = (int)GetBestResolution().y;
		}

		if (fullscreen)
		{
			m_TargetScreenWidth = x;
			m_TargetScreenHight = y;
		}
		else
		{
			CheckCustomWindowedResoulutions(x, y);
		}
		m_TargetFullScreen = fullscreen;
		m_ScreenMode = ScreenModes.PrepareToChangeSize;
	}

	/// <summary>
	/// Fits a windowed request to the monitor, taking the maximum from the last entry of
	/// Screen.resolutions.
	/// </summary>
	private void CheckCustomWindowedResoulutions(int x, int y)
	{
		int heigthToCheck = y;
		int widthToCheck = x;
		int maxResolutionHigth = Screen.resolutions[Screen.resolutions.Length-1].height;
		int maxResolutionWidth = Screen.resolutions[Screen.resolutions.Length-1].width;

		// At exactly the maximum size the window shrinks keeping the requested ratio: 1920x1080
		// becomes 1792x1008 and 1024x768 becomes 960x720. Other ratios lose 42 rows and a matching
		// width, so 1680x1050 (ratio 1.6) becomes 1680 - 67 - 1 = 1612 by 1008.
		if (heigthToCheck == maxResolutionHigth && widthToCheck == maxResolutionWidth)
		{
			float currentSize = (float)widthToCheck/(float)heigthToCheck;

			if (currentSize == 16f/9f)
			{
				//is 16:9
				m_TargetScreenWidth = widthToCheck - 128;
				m_TargetScreenHight = 9 * (widthToCheck - 128) / 16;
			}
			else if (currentSize == 4f/3f)
			{
				
				//is 4:3
				m_TargetScreenWidth = widthToCheck - 64;
				m_TargetScreenHight = 3 * (widthToCheck - 64) / 4;
			}
			else
			{
				m_TargetScreenWidth = widthToCheck - (int)(42 * currentSize) - 1;
				m_TargetScreenHight = heigthToCheck - 42;
			}
		}
		else if (heigthToCheck == maxResolutionHigth)
		{
			// When only the height is at the maximum, the ratio comes from the current window
			// rather than the request, and 16:9 loses 96 columns.
			float currentSize = (float)Screen.width/(float)Screen.height;
			if (currentSize == 16f/9f)
			{
				//is 16:9
				m_TargetScreenWidth = widthToCheck - 96;
				m_TargetScreenHight = 9 * (widthToCheck - 96) / 16;
			}
			else if (currentSize == 4f/3f)
			{
				//is 4:3
				m_TargetScreenWidth = widthToCheck - 64;
				m_TargetScreenHight = 3 * (widthToCheck - 64) / 4;
			}
			else
			{
				m_TargetScreenWidth = widthToCheck - (int)(42 * currentSize) - 1;
				m_TargetScreenHight = heigthToCheck - 42;
			}
		}
		else if (widthToCheck > maxResolutionWidth || heigthToCheck > maxResolutionHigth)
		{
			//check if still not too big
			//make it smaller only if the game window in windowed mode is larger than the screen
			if (Screen.width > maxResolutionWidth || Screen.height > maxResolutionHigth)
			{
				// Oversized requests shrink only while the current window exceeds the monitor,
				// otherwise the targets keep their earlier values. The factor is the first of 0.75
				// or 0.5 that brings the current window under the maximum on both sides, else
				// 0.25: with a 1920x1080 maximum, a 2000x1200 window and a 2560x1600 request, 0.75
				// fits, giving 1920x1200.
				float sizeChange =1;
				if (((int)(Screen.height * 0.75f) < maxResolutionHigth) &&
					((int)(Screen.width * 0.75f) < maxResolutionWidth))
				{
					sizeChange = 0.75f;
				}
				else if (((int)(Screen.height * 0.5f) < maxResolutionHigth) &&
					((int)(Screen.width * 0.5f) < maxResolutionWidth))
				{
					sizeChange = 0.5f;
				}
				else
				{
					sizeChange = 0.25f;
				}

				m_TargetScreenWidth = (int)(widthToCheck * sizeChange);
				m_TargetScreenHight = (int)(heigthToCheck * sizeChange);
			}
			
		}
		else
		{
			//value correct
			m_TargetScreenHight = heigthToCheck;
			m_TargetScreenWidth = widthToCheck;
		}
	}

}
