/*
 * Appends tab-separated log lines to a fixed file under C:\M2WNInstallLog and rotates it once it
 * grows past a size limit. Each Write call first makes sure the folder and file exist with a
 * header line, then checks the size before appending. Rotation shifts numbered copies .1 to .4 up
 * by one, drops .5, renames the current file to .1 and starts a fresh file with a header. Errors
 * are swallowed throughout, so logging never stops the caller.
 */
using System;
using System.Security;
using System.Runtime.CompilerServices;

using System.Text;
using System.IO;

namespace Mix2WinNextInstaller
{
	public class FileLogger
	{
        private const int ERROR = 0;
        private const int counter = 0;
        private const string LogLocation = "\\M2WNInstallLog";
		private const string LogFile = "M2WNInstallLog.txt";
		private const string Module = "M2WNInstallation";
		private const Int64 MAXSIZE = 5000000;
		private const Int32 maxFile = 5;
		/// <summary>
		/// Static flag shared by all calls, set only while RollbackFiles runs, so that a Write made
		/// from its error handler cannot start a nested rotation.
		/// </summary>
		private static bool rollingBack = false;
        public static void Write(string functionName, Int32 messageType, string errDesc)
		{
            string installPath = @"C:\";
            string logPath = installPath + LogLocation;
            string filename = logPath + "\\" + LogFile;

			bool doWrite = true;

			
			try
			{
                doWrite = CheckLogFile(installPath);
                // Only this second result is kept in doWrite, so the size check alone decides
                // whether the line is appended.
                doWrite = CheckLogFileSize(installPath);
				
				if (doWrite)
				{
                    using StreamWriter TW = new System.IO.StreamWriter(filename, true, System.Text.Encoding.ASCII);

                    // Columns follow the header written by CheckLogFile; messageType is written as
                    // its number, for example 0 when ERROR is passed.
                    TW.WriteLine(System.DateTime.Now.ToString() + "\t" + Module + "\t" + functionName + "\t" + messageType + "\t" + errDesc);
					TW.Close();
				}
			}
			catch(Exception)
			{
				// Intentionally caught here, and ignored later
			}
		}

        public static bool CheckLogFile(string installPath)
		{

            string filename = installPath + LogLocation + "\\" + LogFile;
            string logPath = installPath + LogLocation;
			
			try
			{
				// The header is written only when the file is new, so lines are appended to an
				// existing log without another header.
				if (!File.Exists(filename))
				{
						if (!Directory.Exists(logPath))
						{
							Directory.CreateDirectory(logPath);
						}
					
					FileStream FS2 = File.Create(filename);
					FS2.Close();

                    using StreamWriter tw2 = new StreamWriter(filename, true, System.Text.Encoding.ASCII);
                    tw2.WriteLine("DATE\tMODULE\tFUNCTION\tMESSAGETYPE\tERROR DESCRIPTION");
					tw2.Close();
				}
				return true;

			}
			catch (Exception)
			{
				// Any I/O failure is reported as false instead of being thrown.
				return false;
			}

		}

        public static bool CheckLogFileSize(string installPath)
		{
            string filename = installPath + LogLocation + "\\" + LogFile;

            try
            {
                FileInfo fInfo = new FileInfo(filename);
                // Length throws if the file is missing, and the catch turns that into false.
                long fileSizeInBytes = fInfo.Length;

                // The comparison is strict, so a file of exactly 5,000,000 bytes is not yet
                // rotated.
                if (fileSizeInBytes > MAXSIZE && !rollingBack)
                {
                    // This must run first so .1 is free, because File.Move throws if the target
                    // exists. A failure it logs goes to the current file, with no second rotation.
                    rollingBack = true;
                    RollbackFiles(installPath);
                    rollingBack = false;
                    // After RollbackFiles, the rolled back file will have an increasing serial number
                    File.Move(filename, filename + ".1");
                    FileStream FS2 = File.Create(filename);
                    FS2.Close();

                    using StreamWriter tw2 = new StreamWriter(filename, true, System.Text.Encoding.ASCII);
                    tw2.WriteLine("DATE\tMODULE\tFUNCTION\tMESSAGETYPE\tERROR DESCRIPTION");
                    tw2.Close();
                }
                return true;

            }
            catch (Exception)
            {
                return false;
            }
        }

        public static void RollbackFiles(string installPath)
        {
            string logPath = installPath + LogLocation;

            try
            {
                //Delete the log file with maximum serial number
                string filename = logPath + "\\" + LogFile + "." + maxFile;

                if (File.Exists(filename)) { File.Delete(filename); }

                // Counting down frees each target before it is used; with .1, .2 and .5 present,
                // .5 is deleted, then .2 becomes .3 and .1 becomes .2.
                for (int i = maxFile - 1; i > 0; --i)
                {
                    filename = logPath + "\\" + LogFile + "." + i;

                    if (File.Exists(filename))
                    {
                        string newFileName = logPath + "\\" + LogFile + "." + (i + 1);

                        File.Move(filename, newFileName);
                    }
                }
            }
            catch (Exception ex)
            {
                // This goes through Write, which calls CheckLogFileSize again; rollingBack keeps
                // that call from rotating.
                Write("LogDetails:RollbackFiles", ERROR, ex.Message);
            }
        }
	}
}
