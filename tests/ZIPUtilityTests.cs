/*
 * Tests ZIPUtility against real archives in a temporary folder that each test gets and Dispose
 * deletes. MakeZip builds a password-protected zip of a small folder tree. The tests cover listing
 * entries, a missing source folder, extracting with the right or wrong password, and reading one
 * entry into a memory stream. The last test builds an archive with SharpZipLib directly, so an
 * entry's size is unknown until its data ends.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace Mix2WinNextInstaller
{
	public class ZIPUtilityTests : IDisposable
	{
		private const string Password = "secret";
		private readonly string tempFolder = Directory.CreateTempSubdirectory().FullName;

		public void Dispose()
		{
			Directory.Delete(tempFolder, true);
		}

		// Zips a folder holding a.txt and sub/b.txt, and returns the archive's path.
		private string MakeZip()
		{
			string source = Path.Combine(tempFolder, "source");
			Directory.CreateDirectory(Path.Combine(source, "sub"));
			File.WriteAllText(Path.Combine(source, "a.txt"), "alpha");
			File.WriteAllText(Path.Combine(source, "sub", "b.txt"), "bravo!");
			string zip = Path.Combine(tempFolder, "test.zip");
			ZIPUtility.CreateZipFromFolder(zip, source, Password);
			return zip;
		}

		[Fact]
		public void CreateZipFromFolder_ThenListsFileEntriesOnly()
		{
			string zip = MakeZip();

			// Only files are listed, joined by commas and with forward slashes, so the sub folder
			// has no entry of its own.
			Assert.Equal("a.txt,sub/b.txt", ZIPUtility.GetUnZippedFileNames(zip));
			// The archive is closed again: nothing else holds it open.
			File.Open(zip, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
			// A missing archive gives an empty string, not an exception.
			Assert.Equal("", ZIPUtility.GetUnZippedFileNames(Path.Combine(tempFolder, "missing.zip")));
		}

		[Fact]
		public void CreateZipFromFolder_MissingFolder_Throws()
		{
			Assert.Throws<ApplicationException>(() => ZIPUtility.CreateZipFromFolder(
				Path.Combine(tempFolder, "test.zip"), Path.Combine(tempFolder, "missing"), Password));
		}

		[Fact]
		public void UnZip_WithPassword_RestoresFiles()
		{
			string zip = MakeZip();
			string target = Path.Combine(tempFolder, "target");

			ZIPUtility.UnZip(zip, target, Password);

			Assert.Equal("alpha", File.ReadAllText(Path.Combine(target, "a.txt")));
			Assert.Equal("bravo!", File.ReadAllText(Path.Combine(target, "sub", "b.txt")));
		}

		[Fact]
		public void UnZip_WrongPasswordThrows_MissingArchiveDoesNothing()
		{
			string zip = MakeZip();
			string target = Path.Combine(tempFolder, "target");

			Assert.Throws<ApplicationException>(() => ZIPUtility.UnZip(zip, target, "wrong"));
			// A missing archive is ignored, and its target folder is not even created.
			ZIPUtility.UnZip(Path.Combine(tempFolder, "missing.zip"), Path.Combine(tempFolder, "other"), Password);
			Assert.False(Directory.Exists(Path.Combine(tempFolder, "other")));
		}

		[Fact]
		public void GetZipStream_ReadsEntryIgnoringCase_UnknownNameGivesNull()
		{
			string zip = MakeZip();

			using (MemoryStream stream = ZIPUtility.GetZipStream(zip, "SUB/B.TXT", Password))
			{
				// The returned stream starts at position zero, so callers can read it without
				// seeking first.
				Assert.Equal(0, stream.Position);
				Assert.Equal("bravo!", new StreamReader(stream).ReadToEnd());
			}
			// A name that matches no entry gives null rather than an exception.
			Assert.Null(ZIPUtility.GetZipStream(zip, "c.txt", Password));
		}

		// A stream that can't seek makes ZipOutputStream write entries whose size follows their data.
		private class UnseekableStream : MemoryStream
		{
			public override bool CanSeek => false;
		}

		[Fact]
		public void GetZipStream_EntryOfUnknownSize_IsRead()
		{
			string zip = Path.Combine(tempFolder, "stream.zip");
			UnseekableStream buffer = new UnseekableStream();
			using (ZipOutputStream zipStream = new ZipOutputStream(buffer))
			{
				zipStream.PutNextEntry(new ZipEntry("c.txt"));
				zipStream.Write(new byte[] { 99, 104, 97, 114, 108, 105, 101 }, 0, 7);
			}
			File.WriteAllBytes(zip, buffer.ToArray());

			// A null password is passed because this archive is not encrypted.
			Assert.Equal("charlie", new StreamReader(ZIPUtility.GetZipStream(zip, "c.txt", null)).ReadToEnd());
		}
	}
}
