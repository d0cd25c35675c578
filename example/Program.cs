/*
 * Runs the library end to end as an installer would: it zips a source folder with a password,
 * lists the archive's entries, reads the first entry into memory, then extracts everything,
 * logging each step through FileLogger.
 */
using System;
using System.IO;

namespace Mix2WinNextInstaller
{
	/// <summary>
	/// Calls the library as an installer would: Program SOURCEFOLDER ARCHIVE PASSWORD
	/// </summary>
	public class Program
	{
		public static void Main(string[] args)
		{
			string folder = args[0];
			string archive = args[1];
			string password = args[2];
			string target = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(archive)), "unzipped");

			ZIPUtility.CreateZipFromFolder(archive, folder, password);
			FileLogger.Write("Example:CreateZipFromFolder", 1, "zipped " + folder + " to " + archive);

			string names = ZIPUtility.GetUnZippedFileNames(archive);
			Console.WriteLine("Files: " + names);
			FileLogger.Write("Example:GetUnZippedFileNames", 1, names);

			// Entry names come back comma-joined, so the first name is everything before the first
			// comma.
			string first = names.Split(',')[0];
			MemoryStream stream = ZIPUtility.GetZipStream(archive, first, password);
			Console.WriteLine("Length of " + first + ": " + stream.Length);
			FileLogger.Write("Example:GetZipStream", 1, "read " + first + ", " + stream.Length + " bytes");

			ZIPUtility.UnZip(archive, target, password);
			Console.WriteLine("Unzipped to " + target);
			FileLogger.Write("Example:UnZip", 1, "unzipped to " + target);
		}
	}
}
