/*
 * Wraps SharpZipLib to zip a whole folder, extract an archive into a folder, list the file entries
 * of an archive, and read a single named entry into memory. The zip and unzip helpers rethrow any
 * failure as ApplicationException. The listing helper also rethrows, but returns an empty string
 * when the path is empty or the file is missing. GetZipStream returns null instead of throwing.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using System.Collections;

namespace Mix2WinNextInstaller
{
	public class ZIPUtility
	{
		public static void CreateZipFromFolder(string File, string Folder, string strPassword)
		{
			try
			{
				
				FastZip fz = new FastZip();										
                fz.Password = strPassword;
				// Passing true makes FastZip include subfolders.
				fz.CreateZip(File, Folder, true, ".");
				
			}
			catch(Exception ex)
			{
				throw new System.ApplicationException("unable to zip " + Folder + "folder", ex );
			}
		}
		public static void UnZip(string file, string Folder, string password)
		{            
			// A null, empty or missing archive path is ignored without any error.
			if ((file == null) || (file.Length == 0)) return;
            if (!File.Exists(file)) return;
			try
			{
                FastZip fz = new FastZip();								
                fz.Password = password;
				fz.ExtractZip(file, Folder, ".");			
			}
			catch(Exception ex)
			{
				throw new System.ApplicationException("unable to unzip: " + file + "\nIt might be password protected.", ex);
			}
		}

		public static string GetUnZippedFileNames(string file)
		{
			string strFiles = "";
			if ((file == null) || (file.Length == 0)) return strFiles;
			if (!File.Exists(file)) return strFiles;
			System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();
			try
			{

                using ZipFile zf = new ZipFile(file);
				IEnumerator enumZipFile = zf.GetEnumerator();
				ZipEntry ze;
				while (enumZipFile.MoveNext())
				{
					ze = (ZipEntry) enumZipFile.Current;
					// Directory entries are skipped, so only files appear in the list.
					if (ze.IsFile)
					{
						//It is a file entry
						strBuilder.Append(ze.Name + ",");
						
					}
				}
				// For entries a.txt, docs/ and docs/b.txt the result is "a.txt,docs/b.txt", with
				// the trailing comma trimmed off.
				strFiles =  strBuilder.ToString().TrimEnd(',');
			}
			catch(Exception ex)
			{
				throw new System.ApplicationException("unable to unzip: " + file + "\nIt might be password protected.", ex);
			}
			return strFiles;
		}		

		public static MemoryStream GetZipStream(string ZipFileName, string FileName, string Password)
		{
			if ((ZipFileName == null) || (ZipFileName.Length == 0)) return null;
            if (!File.Exists(ZipFileName)) return null;
			ZipInputStream inStream = null;
			try
			{
                // ZipInputStream reads entries one after another from the start of the file.
                inStream = new ZipInputStream(File.OpenRead(ZipFileName));				
                inStream.Password = Password;
				MemoryStream outStream = new MemoryStream();
				ZipEntry theEntry;				

				while ((theEntry = inStream.GetNextEntry())!=null) 
				{
					// Names are compared case-insensitively, and the first match is returned.
					if (theEntry.Name.ToLower() == FileName.ToLower())
					{
						// Size is negative when the archive stores it after the data.
						long size = theEntry.Size;
						// If the entry does not give its size, a 4096-byte buffer is reused;
						// otherwise one read can fill the whole entry.
						byte[] data = new byte[size < 0 ? 4096 : size];
						while (true)
						{
							size = inStream.Read(data,0,data.Length);
							if (size > 0) outStream.Write(data, 0, (int) size);
							else break;
						}
                        // The stream is rewound so the caller reads it from the start; the caller
                        // owns it and must dispose it.
                        outStream.Seek(0, SeekOrigin.Begin);
						return outStream;
					}
				}
				return null;
			}
			catch(Exception)
			{
				// Any failure returns null, the same result as when no entry matches.
				return null;
			}
			finally
			{
				// The input stream and its file handle are released on every path, including early
				// returns.
				if (inStream != null)
				{
					inStream.Dispose();
					inStream = null;
				}
			}
		}
        

	}
}
