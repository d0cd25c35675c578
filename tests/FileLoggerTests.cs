/*
 * Tests FileLogger.Write from outside. A new log starts with a tab-separated header and gains one
 * row per call. An oversized log becomes backup .1 after older backups shift up one number. A
 * failed shift is logged as an error, yet the log still rotates. The constructor and Dispose give
 * each test its own temporary current folder.
 */
using System;
using System.IO;
using Xunit;

namespace Mix2WinNextInstaller
{
	/// <summary>
	/// Write uses the fixed path C:\M2WNInstallLog. On Linux its backslashed names are plain names in
	/// the current folder, so each test runs in a temporary current folder. One class, so these never
	/// run in parallel.
	/// </summary>
	public class FileLoggerTests : IDisposable
	{
		private const string LogFile = @"C:\\M2WNInstallLog\M2WNInstallLog.txt";
		private const string Header = "DATE\tMODULE\tFUNCTION\tMESSAGETYPE\tERROR DESCRIPTION";
		private readonly string oldFolder = Environment.CurrentDirectory;
		/// <summary>
		/// Each test gets a new folder, since xUnit builds a new instance for every test, and
		/// Dispose deletes the folder with its contents.
		/// </summary>
		private readonly string tempFolder = Directory.CreateTempSubdirectory().FullName;

		public FileLoggerTests()
		{
			Environment.CurrentDirectory = tempFolder;
		}

		public void Dispose()
		{
			Environment.CurrentDirectory = oldFolder;
			Directory.Delete(tempFolder, true);
		}

		[Fact]
		public void Write_CreatesLogWithHeaderThenOneRowEach()
		{
			FileLogger.Write("Install", 1, "first");
			FileLogger.Write("Copy", 0, "second");

			string[] lines = File.ReadAllLines(LogFile);
			Assert.Equal(3, lines.Length);
			Assert.Equal(Header, lines[0]);
			string[] fields = lines[2].Split('\t');
			// A row holds the date, a fixed installation name, the module, the message type and
			// the message; fields[1..] skips the date, which is only checked to parse.
			Assert.Equal(new[] { "M2WNInstallation", "Copy", "0", "second" }, fields[1..]);
			DateTime.Parse(fields[0]);
		}

		[Fact]
		public void Write_RotatesOversizedLogAndShiftsBackups()
		{
			using (FileStream big = File.Create(LogFile))
			{
				// The log is made large enough that the test expects Write to rotate it.
				big.SetLength(5000001);
			}
			for (int i = 1; i <= 5; i++)
			{
				File.WriteAllText(LogFile + "." + i, "backup" + i);
			}

			FileLogger.Write("Install", 1, "after rotation");

			for (int i = 2; i <= 5; i++)
			{
				Assert.Equal("backup" + (i - 1), File.ReadAllText(LogFile + "." + i));
			}
			// The old oversized log keeps its full length as backup .1.
			Assert.Equal(5000001, new FileInfo(LogFile + ".1").Length);
			string[] lines = File.ReadAllLines(LogFile);
			Assert.Equal(2, lines.Length);
			Assert.Equal(Header, lines[0]);
			Assert.EndsWith("\tM2WNInstallation\tInstall\t1\tafter rotation", lines[1]);
		}

		[Fact]
		public void Write_BackupMoveFails_LogsErrorAndStillRotates()
		{
			using (FileStream big = File.Create(LogFile))
			{
				big.SetLength(5000001);
			}
			// A folder named .5 is not deleted, so moving .4 onto it fails.
			File.WriteAllText(LogFile + ".4", "backup4");
			Directory.CreateDirectory(LogFile + ".5");

			FileLogger.Write("Install", 1, "after rotation");

			// The error row is found in backup .1, so it was written to the log before that log
			// was renamed.
			Assert.Contains("\tM2WNInstallation\tLogDetails:RollbackFiles\t0\t", File.ReadAllText(LogFile + ".1"));
			string[] lines = File.ReadAllLines(LogFile);
			Assert.Equal(2, lines.Length);
			Assert.EndsWith("\tInstall\t1\tafter rotation", lines[1]);
		}

		[Fact]
		public void CheckLogFileSize_MissingLog_ReturnsFalse()
		{
			Assert.False(FileLogger.CheckLogFileSize(@"C:\"));
		}
	}
}
