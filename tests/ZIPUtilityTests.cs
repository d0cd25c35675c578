using System;
using System.IO;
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

			Assert.Equal("a.txt,sub/b.txt", ZIPUtility.GetUnZippedFileNames(zip));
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
			ZIPUtility.UnZip(Path.Combine(tempFolder, "missing.zip"), Path.Combine(tempFolder, "other"), Password);
			Assert.False(Directory.Exists(Path.Combine(tempFolder, "other")));
		}

		[Fact]
		public void GetZipStream_ReadsEntryIgnoringCase_UnknownNameGivesNull()
		{
			string zip = MakeZip();

			using (MemoryStream stream = ZIPUtility.GetZipStream(zip, "SUB/B.TXT", Password))
			{
				Assert.Equal(0, stream.Position);
				Assert.Equal("bravo!", new StreamReader(stream).ReadToEnd());
			}
			Assert.Null(ZIPUtility.GetZipStream(zip, "c.txt", Password));
		}
	}
}
