/*
 * Static helpers used by the installer for paths, file copying and deletion, launching processes,
 * comparing files and reading file versions. Some rethrow failures as ApplicationException with a
 * resource message. LaunchFile, LaunchWebPage, DoFilesMatch and the version readers instead turn
 * failures into false, an empty string, null or nothing.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Sage.Install.Sparrow.Libraries
{
	/// <summary>
	/// Summary description for StdLib.
	/// </summary>
	public sealed class StdLib
	{
		private StdLib()
		{
		}


		public static string ExecutingAssemblyPath()
		{
			// CodeBase is a file URI; after GetDirectoryName a value such as file:\C:\Setup
			// becomes C:\Setup\ in the first branch, and file:/opt/setup becomes /opt/setup/ in
			// the second. Any other form is returned as is, without a trailing separator.
			string	sPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().CodeBase);

			if(sPath.ToLower().StartsWith(@"file:\"))
			{
				sPath = sPath.Substring(6) + @"\";
			}
			else if(sPath.ToLower().StartsWith("file:/"))
			{
				sPath = sPath.Substring(5) + "/";
			}

			return sPath;
		}

		public static string CommonProgramFilesPath()
		{
			string sPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + Path.DirectorySeparatorChar;
			return sPath;
		}

		public static string WindowsPath()
		{
			string sPath = Environment.GetEnvironmentVariable(@"windir") + Path.DirectorySeparatorChar;
			return sPath;
		}

		public static void CopyFile(string sSourcePath, string sDestinationPath)
		{
			try
			{
				// A missing source is skipped silently; an existing copy at the destination is
				// overwritten, and the copy has its read-only flag cleared.
				FileInfo oFileInfo = new FileInfo(sSourcePath);
				if(oFileInfo.Exists)
				{
					DirectoryInfo directoryInfo = new DirectoryInfo(sDestinationPath);
					
					//make sure directory exists before copy.
					if(!directoryInfo.Exists)
						directoryInfo.Create();

					oFileInfo.CopyTo(Path.Combine(sDestinationPath, oFileInfo.Name), true);
					File.SetAttributes(Path.Combine(sDestinationPath, oFileInfo.Name), oFileInfo.Attributes & ~FileAttributes.ReadOnly);
				}
			}
			catch(System.IO.FileNotFoundException e)
			{
				throw new ApplicationException(String.Format(Sage.Install.Sparrow.Resources.Errors.ERROR_SOURCE_FILE_NOT_FOUND, sSourcePath), e);
			}
			catch(Exception e)
			{
				throw new ApplicationException(Sage.Install.Sparrow.Resources.Errors.ERROR_DEPLOYING_FILES, e);
			}
		}

		public static void CleanFolderByExtension(string Folder, string FileExtension)
		{
			string FileName = "";

			try
			{
				// FileExtension is a search pattern such as *.tmp; deletion stops at the first
				// failure, and FileName then names the file that failed.
				string[] arrFiles = System.IO.Directory.GetFiles(Folder, FileExtension);

				foreach (string f in arrFiles)
				{
					FileName = f;
					System.IO.File.Delete(f);
				}
			}
			catch(Exception e)
			{
				throw new ApplicationException(String.Format(Sage.Install.Sparrow.Resources.Errors.ERROR_DELETING_FILE, FileName), e);
			}
		}

		public static string GetProductManifestPath()
		{
			// Returns an empty string when the manifest is absent, so callers that load it fail
			// instead of creating it.
			string sPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Path.Combine("Sage", "ProductManifest.xml"));

			return System.IO.File.Exists(sPath) ? sPath : ""; 
		}

		/// <summary>
		/// Returns true once the process has started, or after it exits when bWait is set; any
		/// failure to start gives false.
		/// </summary>
		public static bool LaunchFile(string sFile, string sArguments, bool bWait)
		{
			bool bRet = false;
			
			try
			{
				//------------Run executable---------------
				Process myproc = new Process();
				myproc.StartInfo.FileName = sFile;
				myproc.StartInfo.Arguments = sArguments;
				myproc.Start();

				//----Check if they need to wait for the process to finish-------
				if(bWait)
				{
					myproc.WaitForExit();
				}

				bRet = true;
			}
			catch 
			{}

			return bRet;
		}

		public static void LaunchWebPage(string WebPage)
		{
			try
			{
				//------------Run executable---------------
				Process myproc = new Process();
				// Opens the page in iexplore; a failure to start is ignored.
				myproc.StartInfo.FileName = @"iexplore";
				myproc.StartInfo.Arguments = WebPage;
				myproc.Start();
			}
			catch 
			{
			}
		}

		public static bool DoFilesMatch(string sFile1, string sFile2)
		{
			// Identical path strings match without opening anything, and files of different length
			// never match. Otherwise bytes are compared until they differ or both streams end at
			// -1, so two equal 3-byte files finish with -1 minus -1, which is 0. Any I/O error
			// gives false.
			bool bMatch = (sFile1 == sFile2);

			try
			{
				if(sFile1 != sFile2)
				{
					int byte1, byte2;
					using(FileStream fileStream1 = new FileStream(sFile1, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
					using(FileStream fileStream2 = new FileStream(sFile2, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
					{
						if(fileStream1.Length == fileStream2.Length)
						{
							do
							{
								byte1 = fileStream1.ReadByte();
								byte2 = fileStream2.ReadByte();
							} while(byte1 == byte2 && byte1 != -1);
		
							bMatch = ((byte1 - byte2) == 0);
						}
					}
				}

				return bMatch;
			}
			catch
			{
				return false;
			}
		}

		public static string GetVersionInfoAsString(string sFile)
		{
			try
			{
				string sVersion = FileVersionInfo.GetVersionInfo(sFile).FileVersion;

				// Any character besides digits and dots, as in 6.0.2 (build), blanks the result; a
				// null FileVersion makes IsMatch throw and also yields an empty string.
				Regex xRegEx = new Regex("[^0-9\\.]", RegexOptions.Singleline);

				if(xRegEx.IsMatch(sVersion))
				{
					sVersion = "";
				}

				return sVersion;
			}
			catch
			{
				return "";
			}
		}
		
		/// <summary>
		/// Returns the version record only when its file version is made up solely of digits and
		/// dots, otherwise null.
		/// </summary>
		public static FileVersionInfo GetVersionInfoAsVersion(string sFile)
		{
			try
			{
				if("" != StdLib.GetVersionInfoAsString(sFile))
				{
					return FileVersionInfo.GetVersionInfo(sFile);
				}
				else
				{
					return null;
				}
			}
			catch
			{
				return null;
			}
		}
	}
}
