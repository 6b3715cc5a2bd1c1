/*
 * Maps game-relative paths onto Application.persistentDataPath and forwards file and directory
 * operations to System.IO. Every public method first passes its path through GetFullPath, so
 * callers work with paths relative to the persistent data folder. Several methods turn a missing
 * file or directory into FileNotFoundException, and two of the listing methods trim the root
 * prefix from the entries they return.
 */
using System;
using System.IO;
using UnityEngine;

namespace PortableIO
{
	/// <summary>
	/// System IO.
	/// </summary>
	public class SystemIO
	{
		public static bool FileExists(string path)
		{
			path = GetFullPath(path);

			return System.IO.File.Exists(path);
		}

		public static void FileCreateEmpty(string path)
		{
			path = GetFullPath(path);

			// Check that the parent directory exists.
			string parentPath = Path.GetDirectoryName(path);
			// File.Create would throw DirectoryNotFoundException for a missing parent; checking
			// first raises FileNotFoundException instead, matching the other methods.
			if (System.IO.Directory.Exists(parentPath))
			{
				// Create the stream and then dispose of it immediately to save the file.
				System.IO.File.Create(path).Dispose();
			}
			else
			{
				throw new FileNotFoundException();
			}
		}

		public static void FileDelete(string path)
		{
			path = GetFullPath(path);

			if (System.IO.File.Exists(path))
			{
				System.IO.File.Delete(path);
			}
			else
			{
				throw new FileNotFoundException();
			}
		}

		public static Stream FileGetReadStream(string path)
		{
			path = GetFullPath(path);

			// A missing folder in the path makes the open throw DirectoryNotFoundException, which
			// is rethrown as FileNotFoundException so callers handle one exception type for both
			// cases.
			try
			{
				return System.IO.File.OpenRead(path);
			}
			catch (DirectoryNotFoundException)
			{
				throw new FileNotFoundException();
			}
		}

		public static Stream FileGetWriteStream(string path)
		{
			path = GetFullPath(path);

			try
			{
				// FileMode.Create truncates an existing file or creates a new one, and
				// FileShare.None blocks other opens until the stream is disposed.
				return System.IO.File.Open(path, FileMode.Create, FileAccess.Write, FileShare.None);
			}
			catch (DirectoryNotFoundException)
			{
				throw new FileNotFoundException();
			}
		}

		public static Stream FileGetAppendStream(string path)
		{
			path = GetFullPath(path);

			try
			{
				// FileMode.Append creates the file if it is absent and positions the stream at its
				// end.
				return System.IO.File.Open(path, FileMode.Append);
			}
			catch (DirectoryNotFoundException)
			{
				throw new FileNotFoundException();
			}
		}

		public static bool DirectoryExists(string path)
		{
			path = GetFullPath(path);

			return System.IO.Directory.Exists(path);
		}

		public static void DirectoryCreate(string path)
		{
			path = GetFullPath(path);

			if (!System.IO.Directory.Exists(path))
			{
				System.IO.Directory.CreateDirectory(path);
			}
		}
		private static bool isEmpty(string path)
		{
			string[] filesystementries = System.IO.Directory.GetFileSystemEntries(path);
			return filesystementries.Length == 0;
		}
		public static void DirectoryDelete(string path)
		{
			path = GetFullPath(path);

			if(System.IO.Directory.Exists(path))
			{
				// The true argument deletes the directory together with everything beneath it.
				System.IO.Directory.Delete(path, true);
			}
			else
			{
				throw new FileNotFoundException();
			}
		}

		public static void DirectoryDeleteContents(string path)
		{
			path = GetFullPath(path);

			// Subdirectories are removed recursively, then the remaining files; the directory
			// itself is kept.
			foreach (string subdir in System.IO.Directory.GetDirectories(path))
			{
				System.IO.Directory.Delete(subdir, true);
			}
			foreach (string file in System.IO.Directory.GetFiles(path))
			{
				System.IO.File.Delete(file);
			}
		}

		public static string[] DirectoryGetFiles(string path)
		{
			path = GetFullPath(path);

			string[] files = System.IO.Directory.GetFiles(path);
			
			for (int i = 0; i < files.Length; i++)
			{
				// Strips the root plus one separator character, so with root R the entry
				// R/save.dat becomes save.dat.
				files[i] = files[i].Substring(path.Length + 1, files[i].Length - path.Length - 1);
			}
			
			return files;
		}
		
		public static string[] DirectoryGetFilesWithExtension(string path, string extension)
		{
			path = GetFullPath(path);
			
			// The pattern is '*' followed by the extension, so ".sav" gives "*.sav"; unlike
			// DirectoryGetFiles, the entries keep their full paths.
			string[] files = System.IO.Directory.GetFiles(path, '*' + extension);
			
			return files;
		}

		public static string[] DirectoryGetDirectories(string path)
		{
			path = GetFullPath(path);
			
			string[] directories = System.IO.Directory.GetDirectories(path);
			
			for (int i = 0; i < directories.Length; i++)
			{
				directories[i] = directories[i].Substring(path.Length + 1, directories[i].Length - path.Length - 1);
			}
			
			return directories;
		}

		public static string GetFullPath(string path)
		{
			// Path.Combine returns the second argument unchanged when it is rooted, so one leading
			// separator is dropped to keep the result under persistentDataPath; "/saves" becomes
			// "saves".
			if (path.StartsWith("/") || path.StartsWith("\\"))
			{	
				path = path.Substring(1);
			}
			
			return Path.Combine(Application.persistentDataPath, path);
		}
	}
}
