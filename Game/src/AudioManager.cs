/*
 * Plays and mixes four groups of sound loaded from Resources folders: one-shot effects, looping
 * ambients, music and voice lines, with per-id volume, pan and type read from a spreadsheet by
 * Load. Effects each get their own GameObject with an AudioSource. Ambients, music and voice go
 * through FadeableSource, which multiplies a fade level by clip, group and main volume. The public
 * Set/Clear calls start fades, and Update advances them each frame, dropping entries once they are
 * faded out and unloaded. The volume and mute setters push new levels into live sources, and OnGUI
 * can draw a text panel of levels, memory and playing sources.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// Awake reads the saved mute and volume settings and the spreadsheet before any sound is requested
/// through the singleton instance.
/// </summary>
public class AudioManager : Singleton<AudioManager> {
	#region Members

	public const string PATH_MUSIC = "game/assets/common/audio/music";
	public const string PATH_AMBIENT = "game/assets/common/audio/ambient";
	public const string PATH_FX = "game/assets/common/audio/fx";
	public const string PATH_VO = "game/assets/common/audio/vo";

	/// <summary>
	/// DebugInfoVisible gates the OnGUI panel, and DebugLogVisible gates the Debug.Log lines in the
	/// play and stop calls.
	/// </summary>
	public bool DebugInfoVisible;
	public bool DebugLogVisible;
	/// <summary>
	/// One-pixel gray texture used as the debug panel background.
	/// </summary>
	Texture2D _dbgBg;

	/// <summary>
	/// Group volumes are meant as 0..1 levels; a mute flag forces its group to 0 while the stored
	/// volume is kept for unmuting.
	/// </summary>
	float _volMusic = 0.6f;
	bool _muteMusic = false;
	float _volAmbient = 1.0f;
	bool _muteAmbient = false;
	float _volFX = 1.0f;
	bool _muteFX = false;
	float _volMain = 1.0f;
	bool _muteMain = false;
	float _volVO = 1.0f;
	bool _muteVO = false;

	/// <summary>
	/// Path handed to Utils.ReadSpreadsheet in Load.
	/// </summary>
	string _source = "config/audioManager";

	/// <summary>
	/// The byte totals are recomputed every frame by UpdateMemoryInfo and are only shown in the
	/// debug panel.
	/// </summary>
	int _bytesFX;

	/// <summary>
	/// Per-id settings from the spreadsheet, looked up by the requested name in PlayFX and the Set
	/// calls, but by clip name in the FX volume refresh.
	/// </summary>
	Dictionary<string, AudioData> _data = new Dictionary<string, AudioData>();

	/// <summary>
	/// FX objects currently alive, each carrying one AudioSource.
	/// </summary>
	List<GameObject> _sourcesFX = new List<GameObject>();
	/// <summary>
	/// Cache keyed by FX name, holding either one clip or its numbered variants; these clips are
	/// unloaded only by UnloadClipsFX.
	/// </summary>
	Dictionary<string, List<AudioClip>> _clipsFX = new Dictionary<string, List<AudioClip>>();

	int _bytesAmbient;
	/// <summary>
	/// Keyed by the name passed to SetAmbient; an entry stays until its source reports
	/// ReadyToRemove.
	/// </summary>
	Dictionary<string, FadeableSource> _sourcesAmbient = new Dictionary<string, FadeableSource>();

	int _bytesMusic;
	Dictionary<string, FadeableSource> _sourcesMusic = new Dictionary<string, FadeableSource>();

	int _bytesVO;
	Dictionary<string, FadeableSource> _sourcesVO = new Dictionary<string, FadeableSource>();

	/// <summary>
	/// Cleared while the application is paused, which suspends the FX sweep.
	/// </summary>
	bool m_IsFocused;

	/// <summary>
	/// One spreadsheet row: Volume is a 0..1 multiplier, Pan is used as panStereo, and Type
	/// "fx_looped" makes an FX loop.
	/// </summary>
	public class AudioData {
		public float Volume;
		public float Pan;
		public string Type;
	}

	#endregion // Members

	#region Properties

	/// <summary>
	/// Each volume and mute setter does work only when the value changes, then pushes the new level
	/// into the live sources of its group.
	/// </summary>
	public float VolumeMusic {
		get { return _volMusic; }
		set {
			if(_volMusic != value) {
				_volMusic = value;
				UpdateVolumeMusic();
			}
		}
	}
	public float VolumeAmbient {
		get { return _volAmbient; }
		set {
			if(_volAmbient != value) {
				_volAmbient = value;
				UpdateVolumeAmbient();
			}
		}
	}
	public float VolumeFX {
		get { return _volFX; }
		set {
			if(_volFX != value) {
				_volFX = value;
				UpdateVolumeFX();
			}
		}
	}
	public float VolumeMain {
		get { return _volMain; }
		set {
			if(_volMain != value) {
				_volMain = value;
				UpdateVolumeMain();
			}
		}
	}
	public float VolumeVO {
		get { return _volVO; }
		set {
			if(_volVO != value) {
				_volVO = value;
				UpdateVolumeVO();
			}
		}
	}
	public bool MuteVO {
		get { return _muteVO; }
		set {
			if(_muteVO != value) {
				_muteVO = value;
				UpdateVolumeVO();
			}
		}
	}
	public bool MuteMusic {
		get { return _muteMusic; }
		set {
			if(_muteMusic != value) {
				_muteMusic = value;
				UpdateVolumeMusic();
			}
		}
	}
	public bool MuteAmbient {
		get { return _muteAmbient; }
		set {
			if(_muteAmbient != value) {
				_muteAmbient = value;
				UpdateVolumeAmbient();
			}
		}
	}
	public bool MuteFX {
		get { return _muteFX; }
		set {
			if(_muteFX != value) {
				_muteFX = value;
				UpdateVolumeFX();
			}
		}
	}
	public bool MuteMain {
		get { return _muteMain; }
		set {
			if(_muteMain != value) {
				_muteMain = value;
				UpdateVolumeMain();
			}
		}
	}

	/// <summary>
	/// The VO, music and ambient updaters set only the group level; the main level reaches these
	/// sources through UpdateVolumeMain.
	/// </summary>
	void UpdateVolumeVO() {
		foreach(KeyValuePair<string, FadeableSource> kvp in _sourcesVO) {
			kvp.Value.VolGroup = MuteVO ? 0 : _volVO;
		}
	}
	void UpdateVolumeMusic() {
		foreach(KeyValuePair<string, FadeableSource> kvp in _sourcesMusic) {
			kvp.Value.VolGroup = MuteMusic ? 0 : _volMusic;
		}
	}
	void UpdateVolumeAmbient() {
		foreach(KeyValuePair<string, FadeableSource> kvp in _sourcesAmbient) {
			kvp.Value.VolGroup = MuteAmbient ? 0 : _volAmbient;
		}
	}
	/// <summary>
	/// FX have no fade wrapper, so AudioSource.volume is rebuilt from scratch as group × main × the
	/// clip's spreadsheet volume; for example 0.8 × 1.0 × 0.5 gives 0.4.
	/// </summary>
	void UpdateVolumeFX() {
		foreach(GameObject obj in _sourcesFX) {
			float vol = _volFX*_volMain;
			if(_data.ContainsKey(obj.GetComponent<AudioSource>().clip.name)) {
				vol *= _data[obj.GetComponent<AudioSource>().clip.name].Volume;
			}
			obj.GetComponent<AudioSource>().volume = (MuteFX || MuteMain) ? 0 : vol;
		}
	}
	/// <summary>
	/// Main volume feeds every group: it is pushed as VolMain into the fadeable sources, and the FX
	/// volumes are recomputed in full.
	/// </summary>
	void UpdateVolumeMain() {
		foreach(KeyValuePair<string, FadeableSource> kvp in _sourcesMusic) {
			kvp.Value.VolMain = MuteMain ? 0 : _volMain;
		}
		foreach(KeyValuePair<string, FadeableSource> kvp in _sourcesAmbient) {
			kvp.Value.VolMain = MuteMain ? 0 : _volMain;
		}
		foreach(KeyValuePair<string, FadeableSource> kvp in _sourcesVO) {
			kvp.Value.VolMain = MuteMain ? 0 : _volMain;
		}
		foreach(GameObject obj in _sourcesFX) {
			float vol = _volFX*_volMain;
			if(_data.ContainsKey(obj.GetComponent<AudioSource>().clip.name)) {
				vol *= _data[obj.GetComponent<AudioSource>().clip.name].Volume;
			}
			obj.GetComponent<AudioSource>().volume = (MuteFX || MuteMain) ? 0 : vol;
		}
	}

	#endregion // Properties

	#region MonoBehaviour
	/// <summary>
	/// Mutes are applied before volumes, and at this point both only store values because no
	/// sources exist yet. MuteMain and VolumeMain are not read from save data here, so they keep
	/// their field defaults.
	/// </summary>
	public override void Awake() {
        m_IsFocused = true;

		base.Awake();
		tag = "AudioManager";
		_dbgBg = new Texture2D(1, 1);
		_dbgBg.SetPixel(0, 0, Color.gray);

		// load volume/mute settings from save data
		MuteMusic = Singleton<SaveManager>.Instance.IsMuteMusic;
		MuteAmbient = Singleton<SaveManager>.Instance.IsMuteAmbient;
		MuteFX = Singleton<SaveManager>.Instance.IsMuteFX;
		MuteVO = Singleton<SaveManager>.Instance.IsMuteVO;

		VolumeAmbient = Singleton<SaveManager>.Instance.AmbientVolume;
		VolumeFX = Singleton<SaveManager>.Instance.FXVolume;
		VolumeMusic = Singleton<SaveManager>.Instance.MusicVolume;
		VolumeVO = Singleton<SaveManager>.Instance.VoVolume;

		Load();
	}

	public AudioData GetById(string id) {
		return _data.ContainsKey(id) ? _data[id] : null;
	}

	public void Load() {
		// Clearing first makes a second Load replace the table rather than merge into it.
		_data.Clear();

		// Only the first sheet is read; each row is a list of cell strings.
		List<List<List<string>>> spreadsheet = Utils.ReadSpreadsheet(_source);
		// The first row is skipped as a header.
		int skip = 1;
		int rows = spreadsheet[0].Count;
		for(int i = 0; i < rows; i++) {
			if(skip > 0) {
				skip--;
				continue;
			}
			// A row with fewer than four cells is skipped, but a row whose first cell is empty
			// ends reading altogether.
			if(spreadsheet[0][i].Count < 4) continue;
			string id = spreadsheet[0][i][0];
			if(id == string.Empty) break;

			// The volume column holds a percentage, so "80" becomes 0.8, and a blank cell gives 1.
			AudioData data = new AudioData() {
				Volume = spreadsheet[0][i][1].Length > 0 ? Utils.ToInt(spreadsheet[0][i][1]) * 0.01f : 1f,
				Pan = Utils.ToFloat(spreadsheet[0][i][2]),
				Type = spreadsheet[0][i][3]
			};
			// On a duplicate id, Dictionary.Add throws; the error is logged and the first row's
			// data is kept.
			try {
				_data.Add(id, data);
			} catch (Exception ex) {
				Debug.LogError("AudioMgr: [id = '" + id + "']: " + ex.Message);
			}

		}
	}

	/// <summary>
	/// Draws a bar of len-1 dashes with "|" inserted at the clamped position. With len 10 and
	/// progress 0.5 the index is (int)4.5 = 4, giving "[----|-----]". A len below 1 is raised to 1,
	/// which gives "[|]".
	/// </summary>
	private static string DebugProgress(float progress, int len) {
		len = Math.Max(1, len);
		string str = string.Empty;
		for(int i = 0; i < len-1; i++) str += "-";
		return "[" + str.Insert((int)(Mathf.Clamp01(progress) * (len-1)), "|") + "]";
	}

	/// <summary>
	/// Each frame sweeps finished FX, advances fades and drops removable sources, then recounts
	/// memory for the panel.
	/// </summary>
	void Update() {
		UpdateAudioSourcesFX();
		UpdateAmbientSources();
		UpdateMusicSources();
		UpdateVOSources();

		UpdateMemoryInfo();
	}
	void OnGUI() {
		if(DebugInfoVisible) {
			string info = "----- Audio Manager Info -----\r\n";

			info += "Volume: \t\t" + DebugProgress(VolumeMain, 10) + (MuteMain ? " [M]" : string.Empty) + "\r\n";
			info += "\tMusic: \t\t" + DebugProgress(VolumeMusic, 10) + (MuteMusic ? " [M]" : string.Empty) + "\r\n";
			info += "\tAmbient: \t" + DebugProgress(VolumeAmbient, 10) + (MuteAmbient ? " [M]" : string.Empty) + "\r\n";
			info += "\tFX: \t\t\t" + DebugProgress(VolumeFX, 10) + (MuteFX ? " [M]" : string.Empty) + "\r\n";

			info += "Memory:\r\n";
			// Bytes are converted to megabytes by dividing by 1048576 (1024 × 1024).
			info += "\tMusic: " + (_bytesMusic/1048576.0).ToString("0.00") + " MB (" + _sourcesMusic.Count + " clips)\r\n";
			info += "\tAmbient: " + (_bytesAmbient/1048576.0).ToString("0.00") + " MB (" + _sourcesAmbient.Count + " clips)\r\n";
			// The FX count shown is the number of cached names in _clipsFX, not the number of
			// sources.
			info += "\tFX: " + (_bytesFX/1048576.0).ToString("0.00") + " MB (" + _clipsFX.Count + " clips)\r\n";

			// playing sources
			info += "Music sources playing: " + _sourcesMusic.Count.ToString();
			foreach(KeyValuePair<string, FadeableSource> kvp in _sourcesMusic) {
				if(kvp.Value.Obj != null) {
					info += "\r\n" + "\t" + kvp.Key + " \t" + DebugProgress(kvp.Value.Volume, 10);
				}
			}
			info += "\r\n" + "Ambient sources playing:" + _sourcesAmbient.Count.ToString();
			foreach(KeyValuePair<string, FadeableSource> kvp in _sourcesAmbient) {
				if(kvp.Value.Obj != null) {
					info += "\r\n" + "\t" + kvp.Key + " \t" + DebugProgress(kvp.Value.Volume, 10);
				}
			}
			info += "\r\n" + "FX sources playing: " + _sourcesFX.Count.ToString();
			// FX bars show playback position (time / length), while the other groups show their
			// fade level.
			foreach(GameObject obj in _sourcesFX) {
				if(obj.GetComponent<AudioSource>().clip != null) {
					info += "\r\n" + "\t" + obj.GetComponent<AudioSource>().clip.name;
					info += " \t" + DebugProgress(obj.GetComponent<AudioSource>().time / obj.GetComponent<AudioSource>().clip.length, 10);
				}
			}
			info += "\r\n" + "VO sources playing: " + _sourcesVO.Count.ToString();
			foreach(KeyValuePair<string, FadeableSource> kvp in _sourcesVO) {
				if(kvp.Value.Obj != null) {
					info += "\r\n" + "\t" + kvp.Key + " \t" + DebugProgress(kvp.Value.Volume, 10);
				}
			}

			
			GUIContent content = new GUIContent(info);
			GUIStyle style = new GUIStyle(GUI.skin.label);
			style.normal.textColor = Color.black;
			style.normal.background = _dbgBg;
			
			// The size is measured before padding is set, so the padding is added to the rectangle
			// explicitly.
			Vector2 size = style.CalcSize(content);			
			style.padding = new RectOffset(10, 10, 10, 10);

			// The panel is drawn at the left edge, 11% of the screen height down.
			GUI.Label(new Rect(0, Screen.height * 0.11f, size.x + style.padding.horizontal, size.y + style.padding.vertical), info, style);
		}
	}

    /// <summary>
    /// Tears down every source at once, with no fades, and unloads the FX clip cache.
    /// </summary>
    protected void OnDestroy() {
		foreach(GameObject obj in _sourcesFX) {
			Destroy(obj);
		}
		_sourcesFX.Clear();
		UnloadClipsFX();

		foreach(KeyValuePair<string, FadeableSource> kvp in _sourcesAmbient) {
			kvp.Value.Remove();
		}
		_sourcesAmbient.Clear();

		foreach(KeyValuePair<string, FadeableSource> kvp in _sourcesMusic) {
			kvp.Value.Remove();
		}
		_sourcesMusic.Clear();

		foreach(KeyValuePair<string, FadeableSource> kvp in _sourcesVO) {
			kvp.Value.Remove();
		}
		_sourcesVO.Clear();
	}

	#endregion // MonoBehaviour

	#region Audio Sources FX
	/// <summary>
	/// Returns the first FX object that is not playing, or else creates a new one that survives
	/// scene loads. A finished source stays in the list only until the next focused Update sweeps
	/// it.
	/// </summary>
	private GameObject GetAudioSourceFX() {
		foreach(GameObject obj in _sourcesFX) {
			if(!obj.GetComponent<AudioSource>().isPlaying) {
				return obj;
			}
		}

		// create new audio source
		GameObject newObj = new GameObject("FX Audio Source");
		DontDestroyOnLoad(newObj);
		newObj.AddComponent<AudioSource>();

		// add to list
		_sourcesFX.Add(newObj);
		return newObj;
	}
	/// <summary>
	/// The sweep is skipped while the application is paused, so no FX source is destroyed during a
	/// pause.
	/// </summary>
	private void UpdateAudioSourcesFX() {
        if (!m_IsFocused) {
            return;
        }

		// check to see if an audio source is finished playing
		for(int i = 0; i < _sourcesFX.Count; i++) {
			GameObject obj = _sourcesFX[i];
			if(!obj.GetComponent<AudioSource>().isPlaying) {
				// destroy audio source
				obj.GetComponent<AudioSource>().clip = null;
				_sourcesFX.RemoveAt(i--);
				Destroy(obj);
            }
		}
	}

	#endregion // Audio Sources FX

	#region Clips FX
	
	/// <summary>
	/// PreloadFX only empties the cache; clips are loaded again on demand by GetAudioClipFX.
	/// </summary>
	private void PreloadFX() {
		UnloadClipsFX();
	}
	
	/// <summary>
	/// Unloads every cached clip and then clears the cache, so the next request loads from
	/// Resources again.
	/// </summary>
	private void UnloadClipsFX() {
        foreach (KeyValuePair<string, List<AudioClip>> kvp in _clipsFX) {
			foreach(AudioClip clip in kvp.Value) {
				Resources.UnloadAsset(clip);
            }
        }
		_clipsFX.Clear();
    }

	/// <summary>
	/// Lookup order is the cache first, then an exact asset under PATH_FX, then numbered variants
	/// name01, name02, and so on. For "step", with step01 and step02 present and step03 absent, a
	/// list of two is cached under "step", and each play picks one of them at random.
	/// </summary>
	private AudioClip GetAudioClipFX(string name) {
		// find audio clip in resources 
		if(_clipsFX.ContainsKey(name)) {
			// The integer Random.Range excludes its upper bound, so any index in the list can be
			// picked.
			return _clipsFX[name][UnityEngine.Random.Range(0, _clipsFX[name].Count)];
		} else { 
			// check for single file name
			AudioClip clip = Resources.Load<AudioClip>(PATH_FX + "/" + name);
			if(clip != null) {
                // A single clip is cached under the clip's own asset name rather than under the
                // requested string.
                _clipsFX[clip.name] = new List<AudioClip>() { clip };
				return clip;
			} else {
				// attempt to load multiple if they exist (name number)
				int number = 1;
				List<AudioClip> loadedClips = new List<AudioClip>();
				// Loading stops at the first missing number, so with files 01 and 03 only 01 is
				// loaded.
				while(number > 0) {
					clip = Resources.Load<AudioClip>(PATH_FX + "/" + name + number.ToString("00"));
					if(clip == null) {
						break;
					}
					loadedClips.Add(clip);
					number++;
				}
				// When there is neither an exact clip nor a 01 variant, nothing is cached and null
				// is returned, which makes PlayFX log a warning.
				if(loadedClips.Count <= 0) return null;
				_clipsFX[name] = loadedClips;
				return loadedClips[UnityEngine.Random.Range(0, loadedClips.Count)];
            }
        }
    }

    #endregion // Clips FX

    #region Sources Ambient
    /// <summary>
    /// Keys are removed in a second loop because a Dictionary cannot be modified while it is being
    /// enumerated. A live ambient that is not playing is started again each frame.
    /// </summary>
    private void UpdateAmbientSources() {
		List<string> toRemove = new List<string>();
		foreach(KeyValuePair<string, FadeableSource> kvp in _sourcesAmbient) {
			kvp.Value.UpdateFade();
			if(kvp.Value.ReadyToRemove) {
				toRemove.Add(kvp.Key);
			} else {
				if(kvp.Value.Obj != null && !kvp.Value.Obj.GetComponent<AudioSource>().isPlaying) {
					kvp.Value.Obj.GetComponent<AudioSource>().Play();
				}
			}
		}
		foreach(string key in toRemove) {
			_sourcesAmbient.Remove(key);
		}
	}
	#endregion // Sources Ambient

	#region Sources Music
	/// <summary>
	/// Works like the ambient update but never restarts a stopped source.
	/// </summary>
	private void UpdateMusicSources() {
		List<string> toRemove = new List<string>();
		foreach(KeyValuePair<string, FadeableSource> kvp in _sourcesMusic) {
			kvp.Value.UpdateFade();
			if(kvp.Value.ReadyToRemove) {
				toRemove.Add(kvp.Key);
			}
		}
		foreach(string key in toRemove) {
			_sourcesMusic.Remove(key);
		}
	}
	#endregion // Sources Music

	#region Sources VO
	/// <summary>
	/// A VO clip does not loop, so a finished line stays as an entry until a later SetVO fades it
	/// out or removes it.
	/// </summary>
	private void UpdateVOSources() {
		List<string> toRemove = new List<string>();
		foreach(KeyValuePair<string, FadeableSource> kvp in _sourcesVO) {
			kvp.Value.UpdateFade();
			if(kvp.Value.ReadyToRemove) {
				toRemove.Add(kvp.Key);
			}
		}
		foreach(string key in toRemove) {
			_sourcesVO.Remove(key);
		}
	}
	#endregion // Sources VO

	#region Memory Info
	/// <summary>
	/// Sums the Profiler runtime size of each clip, cast to int per clip, for the debug panel.
	/// </summary>
	private void UpdateMemoryInfo() {
		_bytesFX = 0;
		foreach(KeyValuePair<string, List<AudioClip>> kvp in _clipsFX) {
			foreach(AudioClip clip in kvp.Value) {
				_bytesFX += (int)UnityEngine.Profiler.GetRuntimeMemorySize(clip);
            }
        }
		_bytesAmbient = 0;
		foreach(KeyValuePair<string, FadeableSource> kvp in _sourcesAmbient) {
			if(kvp.Value.Obj != null) {
				_bytesAmbient += (int)UnityEngine.Profiler.GetRuntimeMemorySize(kvp.Value.Obj.GetComponent<AudioSource>().clip);
			}
		}
		_bytesMusic = 0;
		foreach(KeyValuePair<string, FadeableSource> kvp in _sourcesMusic) {
			if(kvp.Value.Obj != null) {
				_bytesMusic += (int)UnityEngine.Profiler.GetRuntimeMemorySize(kvp.Value.Obj.GetComponent<AudioSource>().clip);
			}
		}
		_bytesVO = 0;
		foreach(KeyValuePair<string, FadeableSource> kvp in _sourcesVO) {
			if(kvp.Value.Obj != null) {
				_bytesVO += (int)UnityEngine.Profiler.GetRuntimeMemorySize(kvp.Value.Obj.GetComponent<AudioSource>().clip);
			}
		}
	}
	#endregion

	#region Commands

	/// <summary>
	/// Without a position the pan is centred; a null Transform is treated as the origin.
	/// </summary>
	public bool PlayFX(string name, float volumeMod = 1f) {
		return PlayFX(name, Vector3.zero, volumeMod);
	}
	public bool PlayFX(string name, Transform trans, float volumeMod = 1f) {
		return PlayFX(name, trans == null ? Vector3.zero : trans.position, volumeMod);
	}
	public bool PlayFX(string name, Vector3 pos, float volumeMod = 1f) {
		AudioClip clip = GetAudioClipFX(name);
		if(clip == null) {
			Debug.LogWarning("AudioMgr: Could not play FX '" + name + "'.");
			return false;
		}
		if(DebugLogVisible) Debug.Log("AudioMgr: Playing FX '" + clip.name + "'.");

		GameObject obj = GetAudioSourceFX();
		obj.GetComponent<AudioSource>().clip = clip;
		// For example, FX 0.8, volumeMod 0.5 and main 1 give 0.4; muting either FX or main gives
		// 0.
		obj.GetComponent<AudioSource>().volume = (MuteFX ? 0 : VolumeFX*volumeMod) * (MuteMain ? 0 : VolumeMain);
		// Pan maps x against half the screen width, so x = 480 on a 960-wide screen gives 1 and x
		// = 0 gives 0.
		obj.GetComponent<AudioSource>().panStereo = pos.x / (Screen.width * 0.5f);
		obj.GetComponent<AudioSource>().spatialBlend = 0;
		obj.GetComponent<AudioSource>().pitch = 1f;
		// A spreadsheet entry under the requested name multiplies the volume, replaces the
		// computed pan and sets the loop flag.
		if(_data.ContainsKey(name)) {
			obj.GetComponent<AudioSource>().volume *= _data[name].Volume;
			obj.GetComponent<AudioSource>().panStereo = _data[name].Pan;
			obj.GetComponent<AudioSource>().loop = _data[name].Type.ToLowerInvariant() == "fx_looped";
		}
		obj.GetComponent<AudioSource>().Play();

		return true;
	}
	/// <summary>
	/// Matches a clip either by name or by membership in that name's cached variant list.
	/// </summary>
	private bool IsClipOfFX(AudioClip clip, string name) {
		if(clip == null) return false;
		return clip.name == name || (_clipsFX.ContainsKey(name) && _clipsFX[name].Contains(clip));
	}
	/// <summary>
	/// Only sources that are currently playing count.
	/// </summary>
	public bool IsPlayingFX(string name) {
		foreach(GameObject obj in _sourcesFX) {
			if(obj.GetComponent<AudioSource>().isPlaying && 
					IsClipOfFX(obj.GetComponent<AudioSource>().clip, name)) {
				return true;
			}
		}
		return false;
	}
	public bool StopFX(string name) {
		return StopFX (name, Vector3.zero);
	}
	public bool StopFX(string name, Transform trans) {
		return StopFX (name, trans == null ? Vector3.zero : trans.position);
	}
	/// <summary>
	/// Stops the one playing match nearest to pos by squared distance; ties go to the later index
	/// because of &lt;=. Returns true when a source is stopped or when only an already finished
	/// match is found, and false when nothing matches.
	/// </summary>
	public bool StopFX(string name, Vector3 pos) {
		int foundIndex = -1;
		float foundDist = 0;
        bool isStopped = false;
		for(int i = 0; i < _sourcesFX.Count; i++) {
			if(IsClipOfFX(_sourcesFX[i].GetComponent<AudioSource>().clip, name)) {
                // A finished match is not destroyed here and is left for the sweep in
                // UpdateAudioSourcesFX.
                if (!_sourcesFX[i].GetComponent<AudioSource>().isPlaying)
                {
                    isStopped = true;
                    continue;
                }
				float dist = (_sourcesFX[i].transform.position-pos).sqrMagnitude;
				if(foundIndex == -1 || dist <= foundDist) {
					foundIndex = i;
					foundDist = dist;
				}
			}
		}
		if(foundIndex >= 0) {
			if(DebugLogVisible) Debug.Log("AudioMgr: Stopping FX '" + name + "'.");
			GameObject obj = _sourcesFX[foundIndex];
			obj.GetComponent<AudioSource>().clip = null;
			_sourcesFX.RemoveAt(foundIndex);
			Destroy(obj);
		} else if (!isStopped) {
			return false;
		}

		return true;
	}

	/// <summary>
	/// An empty list makes every ambient fade out.
	/// </summary>
	public void ClearAmbient(float fadeTime = 1.0f) {
		SetAmbient(new string[]{}, fadeTime);
	}
	public void SetAmbient(string name, float fadeTime = 2.0f) {
		// An empty name becomes an empty list, which clears all ambients.
		SetAmbient(name.Length > 0 ? new string[]{ name } : new string[]{}, fadeTime);
	}
	public void SetAmbient(string[] names, float fadeTime = 2.0f) {
		// The names form the full set that should be playing afterwards.
		List<string> toClear = new List<string>(names);

		// remove ambient sources that are no longer needed
		foreach(KeyValuePair<string, FadeableSource> kvp in _sourcesAmbient) {
			if(!toClear.Contains(kvp.Key)) {
				// Remove with a fade time ramps to 0 and unloads inside UpdateFade; the entry
				// leaves the dictionary once it reports ReadyToRemove.
				kvp.Value.Remove(fadeTime);
			}
		}

		// transition to the ambients that are played
		foreach(string name in toClear) {
			if(_sourcesAmbient.ContainsKey(name)) {
				// StartFade clears any pending removal, so an ambient that is fading out is
				// brought back to full from its current level.
				_sourcesAmbient[name].StartFade(1, fadeTime);
			} else {
				float vol = _data.ContainsKey(name) ? _data[name].Volume : 1;
				FadeableSource source = new FadeableSource(PATH_AMBIENT + "/" + name, vol, (MuteAmbient ? 0 : VolumeAmbient), (MuteMain ? 0 : VolumeMain));
				// A missing clip makes the source ReadyToRemove at once, so it is skipped rather
				// than stored.
				if(source.ReadyToRemove) {
					source.Remove();
					continue;
				}

				if(DebugLogVisible) Debug.Log("AudioMgr: Playing ambient '" + name + "'.");
				// The constructor starts the source at level 0, so this fades in from silence.
				source.StartFade(1, fadeTime);
				_sourcesAmbient[name] = source;
			}
		}
	}

	public void ClearMusic(float fadeTime = 1.0f) {
		// An empty name makes every music source fade out.
		SetMusic(string.Empty, fadeTime, 1.0f);
	}
	public void SetMusic(string name, float fadeTime = 1.0f, float volumeMod = 1f) {
		// fade out any clips that are not this one
		foreach(KeyValuePair<string, FadeableSource> kvp in _sourcesMusic) {
			// A source with the same name is kept and faded back to 1 below.
			if(kvp.Key != name || name.Length == 0) {
				kvp.Value.Remove(fadeTime);
			}
		}

		// fade in this one (if clip is valid)
		if(name.Length > 0) {
			if(_sourcesMusic.ContainsKey(name)) {
				_sourcesMusic[name].StartFade(1, fadeTime);
			} else {
				float vol = _data.ContainsKey(name) ? _data[name].Volume : 1;
				// volumeMod scales only the group volume passed in at creation.
				FadeableSource source = new FadeableSource(PATH_MUSIC + "/" + name, vol, (MuteMusic ? 0 : VolumeMusic*volumeMod), (MuteMain ? 0 : VolumeMain));
				if(source.ReadyToRemove) {
					source.Remove();
					// A missing clip ends the call, after the other tracks have already begun
					// fading out.
					return;
				}
				
				if(DebugLogVisible) Debug.Log("AudioMgr: Playing music '" + name + "'.");
				source.StartFade(1, fadeTime);
				_sourcesMusic[name] = source;
			}
		}
	}

	public void ClearVO(float fadeTime = 0.2f) {
		SetVO(string.Empty, fadeTime, 1.0f);
	}
	public void SetVO(string name, float fadeTime = 0.2f, float volumeMod = 1f) {
		// fade out any clips that are not this one
		foreach(KeyValuePair<string, FadeableSource> kvp in _sourcesVO) {
			// Every VO except the requested one fades out over the short fadeTime.
			if(kvp.Key != name || name.Length <= 0) {
				kvp.Value.Remove(fadeTime);
			}
            // mark sources whose object is already gone for removal
			if (kvp.Value.Obj == null) {
				kvp.Value.Remove(fadeTime);
			}
		}

		// fade in this one (if clip is valid)
		if(name.Length > 0) {
			if(_sourcesVO.ContainsKey(name)) {
                _sourcesVO[name].StartFade(1, fadeTime);
                // VO does not loop, so requesting the same name again restarts a line that has
                // finished.
                if(_sourcesVO[name].Obj != null && !_sourcesVO[name].Obj.GetComponent<AudioSource>().isPlaying) {
                    _sourcesVO[name].Obj.GetComponent<AudioSource>().Play();
                }
			} else {
				float vol = _data.ContainsKey(name) ? _data[name].Volume : 1;
				FadeableSource source = new FadeableSource(PATH_VO + "/" + name, vol, (MuteVO ? 0 : VolumeVO*volumeMod), (MuteMain ? 0 : VolumeMain));
				if(source.ReadyToRemove) {
					source.Remove();
					return;
				}
				// This overrides the loop flag that the constructor sets on every FadeableSource.
				source.Obj.GetComponent<AudioSource>().loop = false;
				if(DebugLogVisible) Debug.Log("AudioMgr: Playing VO '" + name + "'.");
				// A zero fade time sets the level to 1 immediately.
				source.StartFade(1, 0);
				_sourcesVO[name] = source;
			}
		}
	}

	#endregion // Commands


    void OnApplicationPause(bool pauseStatus) {
        // The pause state is used only to suspend the FX sweep.
        m_IsFocused = !pauseStatus;
    }
	#region Utility
	
	/// <summary>
	/// Wraps one AudioSource whose final volume is fade level × clip × group × main; for example
	/// 0.5 × 0.8 × 0.6 × 1 gives 0.24.
	/// </summary>
	class FadeableSource {
		public GameObject Obj = null;
		float _fadeVolStart;
		float _fadeVolEnd;
		float _fadeTimeStart;
		float _fadeTimeEnd;
		float _volClip = 1;
		float _volGroup = 1;
		float _volMain = 1;
		float _volume = 1;
		bool _removeAfterFade = false;

		/// <summary>
		/// The volume setters run before Obj exists, so UpdateClipVol skips them; the levels take
		/// effect once Volume = 0 runs.
		/// </summary>
		public FadeableSource(string path, float volClip = 1, float volGroup = 1, float volMain = 1) {
			VolClip = volClip;
			VolGroup = volGroup;
			VolMain = volMain;

			AudioClip clip = Resources.Load<AudioClip>(path);
			// When the clip is missing, no object is made and the removal flag is set, so
			// ReadyToRemove is true immediately.
			if(clip == null) {
				_removeAfterFade = true;
				return;
			}
            Obj = new GameObject("Fadeable Audio Source [" + System.IO.Path.GetFileNameWithoutExtension(path) + "]");
			UnityEngine.Object.DontDestroyOnLoad(Obj);
			Obj.AddComponent<AudioSource>();
			Obj.GetComponent<AudioSource>().clip = clip;
			// The source starts silent and playing, so StartFade can ramp it up from 0.
			Volume = 0;
			Obj.GetComponent<AudioSource>().panStereo = 0;
			Obj.GetComponent<AudioSource>().spatialBlend = 0;
            Obj.GetComponent<AudioSource>().pitch = 1f;
			Obj.GetComponent<AudioSource>().loop = true;
			Obj.GetComponent<AudioSource>().Play();
		}
		public float VolClip {
			get { return _volClip; }
			set {
				_volClip = value;
				UpdateClipVol();
			}
		}
		public float VolGroup {
			get { return _volGroup; }
			set {
				_volGroup = value;
				UpdateClipVol();
			}
		}
		public float VolMain {
			get { return _volMain; }
			set {
				_volMain = value;
				UpdateClipVol();
			}
		}
		public float Volume {
			get { return _volume; }
			set {
				_volume = value;
				UpdateClipVol();
			}
		}
		public bool IsFading {
			// Uses game time, so a fade spanning a scene load keeps its window.
			get { return _fadeTimeStart <= Time.time && Time.time <= _fadeTimeEnd; }
		}
		public bool ReadyToRemove {
			// True only when the source has no object and removal is pending: after an unload at
			// the end of a removing fade, after Remove on a source that has no object, or when the
			// clip was never found.
			get { return Obj == null && _removeAfterFade; }
		}
		public float VolMultiplier {
			get { return _volClip*_volGroup*_volMain; }
		}
		void UpdateClipVol() {
			if(Obj != null) {
				Obj.GetComponent<AudioSource>().volume = _volume*VolMultiplier;
			}
		}
		/// <summary>
		/// Fades from the current level. A time of zero or less sets the level at once and zeroes
		/// the window so UpdateFade does nothing; a source with no object ignores the call.
		/// </summary>
		public void StartFade(float volume, float time) {
			if(Obj == null) return;
			_removeAfterFade = false;
			if(time > 0) {
				_fadeVolStart = Volume;
				_fadeVolEnd = volume;
				_fadeTimeStart = Time.time;
				_fadeTimeEnd = _fadeTimeStart + time;
			} else {
				Volume = volume;
				_fadeVolStart = 0;
				_fadeVolEnd = 0;
				_fadeTimeStart = 0;
				_fadeTimeEnd = 0;
			}
		}
		/// <summary>
		/// The flag is set after StartFade because StartFade clears it. A source with no object is
		/// only flagged, and a zero fade time unloads at once.
		/// </summary>
		public void Remove(float fadeTime = 0) {
			if(Obj == null) {
				_removeAfterFade = true;
				return;
			}
			if(fadeTime > 0) {
				StartFade(0, fadeTime);
				_removeAfterFade = true;
			} else {
				Unload();
			}
		}
		public void UpdateFade() {
			// Returns early when no fade window is active, that is when the end time is not after
			// the start time.
			if(Obj == null || _fadeTimeEnd <= _fadeTimeStart) return;
			float progress = (Time.time-_fadeTimeStart)/(_fadeTimeEnd-_fadeTimeStart);

			if(progress <= 0) { 
				Volume = _fadeVolStart;
			} else if(progress >= 1) {
				Volume = _fadeVolEnd;
				// The window is reset so later calls return early, and a pending removal unloads
				// the source here.
				_fadeVolStart = 0;
				_fadeVolEnd = 0;
				_fadeTimeStart = 0;
				_fadeTimeEnd = 0;
				if(_removeAfterFade) {
					Unload();
					return;
				}
			} else {
				// Linear interpolation: fading from 0.4 to 1 over 2 s gives 0.7 after 1 s, at
				// progress 0.5.
				Volume =  (1-progress)*_fadeVolStart + progress*_fadeVolEnd;
			}
		}

		/// <summary>
		/// The clip is detached from the source before the asset is unloaded; the object is then
		/// destroyed and Obj set to null, which lets ReadyToRemove turn true when removal is
		/// pending.
		/// </summary>
		void Unload() {
            var clip = Obj.GetComponent<AudioSource>().clip;
			Obj.GetComponent<AudioSource>().clip = null;
            Resources.UnloadAsset(clip);
			UnityEngine.Object.Destroy(Obj);
			Obj = null;
        }
    }

    #endregion // Utility
}
