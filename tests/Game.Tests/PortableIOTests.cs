/*
 * Exercises PortableIO's File and Directory against the real disk under DataFolder.Path. Each test
 * makes its own folder named with a fresh GUID, so tests and runs do not collide. Data is written
 * through the wrapper's streams and read back, or the host folder is checked directly with
 * System.IO. The aliases at the top make File and Directory mean PortableIO's types, so any
 * System.IO call has to be spelled out in full.
 */
using PortableIO;
using Xunit;
using Directory = PortableIO.Directory;
using File = PortableIO.File;

namespace Game.Tests;

public class PortableIOTests
{
	static string Fresh(string name)
	{
		// The "N" format gives 32 hex digits without hyphens, so the name stays one path segment;
		// the folder is relative, and the listing test shows it lands under DataFolder.Path.
		string dir = "io-" + name + "-" + Guid.NewGuid().ToString("N");
		Directory.Create(dir);
		return dir;
	}

	static string ReadAll(string path)
	{
		// Disposing the reader also closes the stream that GetReadStream opened, so the file is
		// free for the next write.
		using var reader = new StreamReader(File.GetReadStream(path));
		return reader.ReadToEnd();
	}

	static void Write(Stream stream, string text)
	{
		// The writer must be disposed before anything reads the file: that flushes its buffer and
		// closes the stream.
		using var writer = new StreamWriter(stream);
		writer.Write(text);
	}

	[Fact]
	public void FileWrittenIsReadBackAndAppendAddsAtTheEnd()
	{
		string dir = Fresh("rw");
		string path = dir + "/a.txt";
		File.CreateEmpty(path);
		Assert.True(File.Exists(path));
		Write(File.GetWriteStream(path), "hello");
		Assert.Equal("hello", ReadAll(path));
		Write(File.GetAppendStream(path), " world");
		Assert.Equal("hello world", ReadAll(path));
	}

	[Fact]
	public void AShorterWriteOverALongerFileLeavesOnlyTheShorterContent()
	{
		string path = Fresh("overwrite") + "/a.txt";
		Write(File.GetWriteStream(path), "a longer first content");
		// The write stream has to truncate: 22 characters, then 5, and only "short" may remain,
		// with no tail of the first text after it.
		Write(File.GetWriteStream(path), "short");
		Assert.Equal("short", ReadAll(path));
	}

	[Fact]
	public void ListingsGiveRelativeNamesAndFullPathsByExtension()
	{
		string dir = Fresh("list");
		File.CreateEmpty(dir + "/one.sav");
		File.CreateEmpty(dir + "/two.txt");
		// GetFiles gives names relative to the folder; they are sorted here so the check does not
		// rest on listing order.
		Assert.Equal(new[] { "one.sav", "two.txt" }, Directory.GetFiles(dir).OrderBy(f => f));
		string[] saves = Directory.GetFilesWithExtension(dir, ".sav");
		// GetFilesWithExtension gives full paths rooted at DataFolder.Path instead, and the .txt
		// file is left out.
		Assert.Equal(System.IO.Path.Combine(DataFolder.Path, dir, "one.sav"), Assert.Single(saves));
	}

	[Fact]
	public void DeleteContentsEmptiesButKeepsTheFolder()
	{
		string dir = Fresh("clear");
		File.CreateEmpty(dir + "/x.txt");
		Directory.Create(dir + "/sub");
		File.CreateEmpty(dir + "/sub/y.txt");
		Directory.DeleteContents(dir);
		Assert.True(Directory.Exists(dir));
		// Checked through System.IO, so the real folder must hold neither x.txt nor the sub
		// folder.
		Assert.Empty(System.IO.Directory.GetFileSystemEntries(System.IO.Path.Combine(DataFolder.Path, dir)));
	}

	[Fact]
	public void LeadingSlashStaysInsideTheDataFolder()
	{
		string dir = Fresh("slash");
		// A path starting with "/" still resolves under DataFolder.Path, not at the disk root.
		File.CreateEmpty("/" + dir + "/z.txt");
		Assert.True(System.IO.File.Exists(System.IO.Path.Combine(DataFolder.Path, dir, "z.txt")));
	}

	[Fact]
	public void MissingFilesAndFoldersThrowFileNotFound()
	{
		string missing = "io-missing-" + Guid.NewGuid().ToString("N");
		Assert.Throws<FileNotFoundException>(() => File.CreateEmpty(missing + "/a.txt"));
		Assert.Throws<FileNotFoundException>(() => File.Delete(missing + ".txt"));
		Assert.Throws<FileNotFoundException>(() => Directory.Delete(missing));
	}
}
