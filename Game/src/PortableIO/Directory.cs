using System.IO;

namespace PortableIO
{
	/// <summary>
	/// Directory helper class.
	/// </summary>
	public static class Directory
	{
		/// <summary>
		/// Returns whether a directory exists.
		/// </summary>
		/// <param name='path'>
		/// Path.
		/// </param>
		public static bool Exists(string path)
		{
			// All paths are taken as relative to the app's persistent data folder.
			return SystemIO.DirectoryExists(path);
		}

		/// <summary>
		/// Creates a new directory.
		/// </summary>
		/// <param name='path'>
		/// Path.
		/// </param>
		public static void Create(string path)
		{
			// Does nothing when the directory already exists.
			SystemIO.DirectoryCreate(path);
		}

		/// <summary>
		/// Deletes a directory and all files and directories contained within it.
		/// </summary>
		/// <param name='path'>
		/// Path.
		/// </param>
		public static void Delete(string path)
		{
			// Recursive delete. Throws FileNotFoundException when the directory is missing.
			SystemIO.DirectoryDelete(path);
		}

		/// <summary>
		/// Deletes the contents of a directory.
		/// </summary>
		/// <param name='path'>
		/// Path.
		/// </param>
		public static void DeleteContents(string path)
		{
			// Empties the directory but keeps the directory itself.
			SystemIO.DirectoryDeleteContents(path);
		}
		
		/// <summary>
		/// Gets the files in a directory.
		/// </summary>
		/// <returns>
		/// The files.
		/// </returns>
		/// <param name='path'>
		/// Path.
		/// </param>
		public static string[] GetFiles(string path)
		{
			// Returns names relative to path, not full paths.
			return SystemIO.DirectoryGetFiles(path);
		}
		
		public static string[] GetFilesWithExtension(string path, string extension)
		{
			// Unlike GetFiles, this returns full paths.
			return SystemIO.DirectoryGetFilesWithExtension(path,extension);
		}

		/// <summary>
		/// Gets the directories in a directory.
		/// </summary>
		/// <returns>
		/// The directories.
		/// </returns>
		/// <param name='path'>
		/// Path.
		/// </param>
		public static string[] GetDirectories(string path)
		{
			// Returns names relative to path.
			return SystemIO.DirectoryGetDirectories(path);
		}
	}
}
