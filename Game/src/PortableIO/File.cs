using System.IO;

namespace PortableIO
{
	/// <summary>
	/// File helper class.
	/// </summary>
	public static class File
	{
		/// <summary>
		/// Returns whether a file exists.
		/// </summary>
		/// <param name='path'>
		/// Path.
		/// </param>
		public static bool Exists(string path)
		{
			// The path is resolved under the persistent data folder.
			return SystemIO.FileExists(path);
		}
		
		public static void CreateEmpty(string path)
		{
			// Throws FileNotFoundException when the parent folder does not exist.
			SystemIO.FileCreateEmpty(path);
		}
		
		/// <summary>
		/// Deletes a file.
		/// </summary>
		/// <param name='path'>
		/// Path.
		/// </param>
		public static void Delete(string path)
		{
			// Throws FileNotFoundException when the file is missing.
			SystemIO.FileDelete(path);
		}
		
		/// <summary>
		/// Gets a stream to read a file.
		/// </summary>
		/// <returns>
		/// The read stream.
		/// </returns>
		/// <param name='path'>
		/// Path.
		/// </param>
		public static Stream GetReadStream(string path)
		{
			// A missing folder is reported as FileNotFoundException. The caller disposes the
			// stream.
			return SystemIO.FileGetReadStream(path);
		}

		/// <summary>
		/// Gets a stream to write a file.
		/// </summary>
		/// <returns>
		/// The write stream.
		/// </returns>
		/// <param name='path'>
		/// Path.
		/// </param>
		public static Stream GetWriteStream(string path)
		{
			// The existing content is not truncated, so writing less than before leaves the old
			// trailing bytes.
			return SystemIO.FileGetWriteStream(path);
		}

		/// <summary>
		/// Gets a stream to append to a file.
		/// </summary>
		/// <returns>
		/// The append stream.
		/// </returns>
		/// <param name='path'>
		/// Path.
		/// </param>
		public static Stream GetAppendStream(string path)
		{
			// Creates the file if needed and positions writes at its end.
			return SystemIO.FileGetAppendStream(path);
		}
	}
}
