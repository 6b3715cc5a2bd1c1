/*
 * Keeps rotating, numbered binary backups of the shared general data and of each player's profile.
 * Files are named name_N plus .dat in Saves/DATA/ or .sav in Saves/SAVE/, and each save writes
 * number N+1 above the newest. Listing the files prunes the lowest-numbered one once there are
 * more than the limit. Loading tries files newest first and stops at the first that deserializes.
 * If none does, a fresh object is created and saved, except for a profile where a read failed,
 * which is reported and deleted instead.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

/// <summary>
/// Utilities that work with multiple save files and keeps backup numbering
/// </summary>
public static class SaveBackupUtils
{
	/// <summary>
	/// Parses number from build string
	/// </summary>
	public static uint GetFileNumber(this string filename, string name, string extension)
	{
		// Takes the text after the last underscore, or, for a name without one, strips name from
		// it, then removes the extension. "hero_7.sav" with name "hero" gives "7" and so 7;
		// "hero.sav" leaves an empty string, which goes to Utils.ToUInt with 0 as its second
		// argument.
		var numberAsStr = filename.Split('_');
		var str = string.Empty;
		if (numberAsStr.Length == 1)
			str = filename.Replace(name, string.Empty);
		else
			str = numberAsStr[numberAsStr.Length - 1];

		str = str.Replace(extension, string.Empty);

		return Utils.ToUInt(str, 0);
	}

	/// <summary>
	/// Gets the sorted array of file names
	/// </summary>
	public static List<string> GetSortedFileList(string name, string extension, bool dataPathDir = true, int maxSaveFiles = 5)
	{
		// Lists bare file names with this extension, keeps those that belong to name and orders
		// them by backup number, highest first.
		var dirpath = GetSavesPath(dataPathDir);		
		var arrayFileName = PortableIO.Directory.GetFilesWithExtension(dirpath, extension).Select(x => Path.GetFileName(x)).ToList();

		var filtered = arrayFileName.FindAll(x => x.IsParsedFileName(name, extension));
		if (filtered.Count == 0)
			return filtered;

		filtered = filtered.OrderByDescending(x => x.GetFileNumber(name, extension)).ToList();
		// Only the single lowest-numbered file is deleted per call, and its name stays in the
		// returned list, which is why the load methods check File.Exists before reading.
		if (filtered.Count > maxSaveFiles)
			PortableIO.File.Delete(dirpath + filtered[filtered.Count - 1]);

		return filtered;
	}

	/// <summary>
	/// Loads the data or creates it if doesn't exist
	/// </summary>
	public static void LoadGeneralDataWithBackup()
	{
		var dirpath = GetSavesPath();
		var arrayFileName = GetSortedFileList(SaveManager.MAIN_FILENAME, BINARY_DATAFILE_EXT, true, 5);
		var success = false;

		// Newest first: a file that no longer exists or throws while deserializing is passed over
		// and the next older one is tried.
		for (var i = 0; i < arrayFileName.Count; i++) 
		{
			var filepath = dirpath + arrayFileName[i];

			try
			{
				if (PortableIO.File.Exists(dirpath + string.Empty + arrayFileName[i]))
				{
					Deserialize(filepath, true);
					success = true;
				}
			}
			catch
			{
				success = false;
			}

			if (success)
				return;

			Debug.Log("CORUPTED MAIN FILE");
		}

		// Reached when no backup loaded: a new GeneralData replaces the current one and is saved
		// through SaveManager.
		Singleton<SaveManager>.Instance.GeneralData = new GeneralData();
		Singleton<SaveManager>.Instance.SaveGeneralData();
	}

	/// <summary>
	/// Save the data and adds the build string
	/// </summary>
	public static void SaveGeneralDataWithBackup()
	{		
		var dirpath = GetSavesPath();
		// GetLastSave(true) is only the fallback when no backup exists yet. Otherwise the newest
		// listed name sets the number, so a newest number of 4 produces a file numbered 5.
		var lastFilename = GetLastSave(true);
		var arrayFileName = GetSortedFileList(SaveManager.MAIN_FILENAME, BINARY_DATAFILE_EXT, true, 5);
		if (arrayFileName.Count > 0)
			lastFilename = arrayFileName[0];

		var num = lastFilename.GetFileNumber(SaveManager.MAIN_FILENAME, BINARY_DATAFILE_EXT) + 1;
		var newFilename = dirpath + SaveManager.MAIN_FILENAME + "_" + num + BINARY_DATAFILE_EXT;

		// Creates the directory and an empty file as needed before writing; an existing file with
		// that number is overwritten.
		if (PortableIO.Directory.Exists(dirpath))
		{
			if (PortableIO.File.Exists(newFilename))
			{
				SerializeGeneralDataPrefs(newFilename, Singleton<SaveManager>.Instance.GeneralData);
				return;
			}

			PortableIO.File.CreateEmpty(newFilename);
			SerializeGeneralDataPrefs(newFilename, Singleton<SaveManager>.Instance.GeneralData);
			return;
		}

		PortableIO.Directory.Create(dirpath);
		PortableIO.File.CreateEmpty(newFilename);
		SerializeGeneralDataPrefs(newFilename, Singleton<SaveManager>.Instance.GeneralData);
	}

	/// <summary>
	/// Loads the data or creates it if doesn't exist
	/// </summary>
	public static void LoadProfileWithBackup()
	{
		var dirpath = GetSavesPath(false);
		var arrayFileName = GetSortedFileList(Singleton<SaveManager>.Instance.GeneralData.CurrentPlayer, BINARY_SAVEFILE_EXT, false, 5);

		// Null means no existing file was tried, false means at least one threw and none loaded,
		// and true means one loaded.
		bool? success = null;
		// Reading the saves from the last one
		for (var i = 0; i < arrayFileName.Count; i++) 
		{
			var filepath = dirpath + arrayFileName[i];

			try
			{
				if (PortableIO.File.Exists(dirpath + string.Empty + arrayFileName[i]))
				{
					Deserialize(filepath, false);
					success = true;
				}
			}
			catch (System.Exception exception)
			{
				UnityEngine.Debug.LogException(exception);
				success = false;
			}

			if (success != null && success == true)
			{
				Debug.Log("Loading profile: " + arrayFileName[i]);
				return;
			}
		}

		// A read failure with no successful load marks the profile as corrupted. The warning flag
		// is set, the main menu shows its message if one is present, and all of this player's
		// backups are deleted; no new profile is made here.
		if (success != null && success == false)
		{
			Debug.Log("CORUPTED PROFILE FILE");
			var menu = Object.FindObjectOfType<MainMenu>();
			SaveManager.ShowProfileFixWarning = true;
			if (menu != null)
				menu.ShowProfileCoruptedMessage();

			DeleteProfileWithBackup(Singleton<SaveManager>.Instance.GeneralData.CurrentPlayer);
		}
		else
		{
			// With no profile files at all, a new profile is created and saved as the first
			// backup.
			Singleton<SaveManager>.Instance.ProfileData = Singleton<SaveManager>.Instance.CreateNewProfile();
			SaveProfileWithBackup();
		}
	}

	/// <summary>
	/// Save the data and adds the build string
	/// </summary>
	public static void SaveProfileWithBackup()
	{		
		// Mirrors SaveGeneralDataWithBackup for the current player's profile in the save
		// directory.
		var dirpath = GetSavesPath(false);
		var lastFilename = GetLastSave();
		var arrayFileName = GetSortedFileList(Singleton<SaveManager>.Instance.GeneralData.CurrentPlayer, BINARY_SAVEFILE_EXT, false, 5);
		if (arrayFileName.Count > 0)
			lastFilename = arrayFileName[0];

		var num = lastFilename.GetFileNumber(Singleton<SaveManager>.Instance.GeneralData.CurrentPlayer, BINARY_SAVEFILE_EXT) + 1;
		var newFilename = dirpath + Singleton<SaveManager>.Instance.GeneralData.CurrentPlayer + "_" + num + BINARY_SAVEFILE_EXT;

		if (PortableIO.Directory.Exists(dirpath))
		{
			if (PortableIO.File.Exists(newFilename))
			{
				SerializeSaveData(newFilename, Singleton<SaveManager>.Instance.ProfileData);
				return;
			}

			PortableIO.File.CreateEmpty(newFilename);
			SerializeSaveData(newFilename, Singleton<SaveManager>.Instance.ProfileData);
			return;
		}

		PortableIO.Directory.Create(dirpath);
		PortableIO.File.CreateEmpty(newFilename);
		SerializeSaveData(newFilename, Singleton<SaveManager>.Instance.ProfileData);
	}
	
	
	/// <summary>
	/// Delete profile, including all its backups
	/// </summary>
	public static void DeleteProfileWithBackup(string name)
	{
		// GetSortedFileList may itself delete the oldest backup before this loop runs. A failure
		// on one file is logged, and the remaining files are still deleted.
		var dirpath = GetSavesPath(false);
		var arrayFileName = GetSortedFileList(name, BINARY_SAVEFILE_EXT, false, 5);
		for (var i = 0; i < arrayFileName.Count; i++) 
		{
			var filepath = dirpath + arrayFileName[i];

			try
			{
				if (PortableIO.File.Exists(filepath))
				{
					PortableIO.File.Delete(filepath);
				}
			}
			catch (System.Exception exception)
			{
				UnityEngine.Debug.LogException(exception);
			}
		}
	}

	/// <summary>
	/// Test string without build string
	/// </summary>
	public static bool IsParsedFileName(this string filename, string name, string extension)
	{
		// Matches "name.ext" exactly, or any file whose text before the last underscore equals
		// name, so names that contain underscores still match: "my_hero_2.sav" belongs to
		// "my_hero".
		var numberAsStr = filename.Split('_');
		if (numberAsStr.Length == 1)
			return filename.Replace(extension, string.Empty) == name;
		else
			return filename.Substring(0, filename.LastIndexOf('_')) == name || filename.Replace(extension, string.Empty) == name;
	}

	/// <summary>
	/// Gets saves path
	/// </summary>
	public static string GetSavesPath(bool dataPathDir = true)
	{
		// Both paths are relative and end in a slash, because callers append file names to them
		// directly.
		if (dataPathDir)
			return DATA_PATH;
		else
			return SAVE_PATH;
	}

	/// <summary>
	/// Gets the name of the last backup file
	/// </summary>
	public static string GetLastSave(bool isDataFile = false)
	{
		// Unnumbered name, used only as a fallback when no backups exist.
		if (!isDataFile)
			return Singleton<SaveManager>.Instance.GeneralData.CurrentPlayer + BINARY_SAVEFILE_EXT;
		else
			return Singleton<SaveManager>.Instance.GeneralData.CurrentPlayer + BINARY_DATAFILE_EXT;
	}
	
	const string DATA_PATH = "Saves/DATA/";
	const string SAVE_PATH = "Saves/SAVE/";

	const string BINARY_SAVEFILE_EXT = ".sav";
	const string BINARY_DATAFILE_EXT = ".dat";
	const string XML_FILE_EXT = ".xml"; // UNUSED FOR NOW

	static void SerializeGeneralDataPrefs(string filePath, GeneralData obj)
	{
		SerializeBinary(filePath, obj);	
	}

	static void SerializeSaveData(string filePath, SaveData obj)
	{
		SerializeBinary(filePath, obj);	
	}

	static void Deserialize(string filePath, bool isGeneralData = true)
	{
		DeserializeBinary(filePath, isGeneralData);
	}

	static void DeserializeBinary(string filePath, bool isGeneralData = true)
	{
		var readerStream = PortableIO.File.GetReadStream(filePath);
		var deserializer = new BinaryFormatter();
		// The same VersionDeserializationBinder is set here and in SerializeBinary.
		deserializer.Binder = new VersionDeserializationBinder();
		if (isGeneralData)
			Singleton<SaveManager>.Instance.GeneralData = (GeneralData)deserializer.Deserialize(readerStream);
		else
			Singleton<SaveManager>.Instance.ProfileData = (SaveData)deserializer.Deserialize(readerStream);
		readerStream.Close();
	}

	static void SerializeBinary(string filePath, object obj)
	{
		// Serializing into memory first means an exception in Serialize happens before the target
		// file is opened for writing.
		var buffer = new MemoryStream();
		var serializer = new BinaryFormatter();
		serializer.Binder = new VersionDeserializationBinder();
		serializer.Serialize(buffer, obj);
		var writerStream = PortableIO.File.GetWriteStream(filePath);
		buffer.WriteTo(writerStream);
		writerStream.Close();
	}
}
