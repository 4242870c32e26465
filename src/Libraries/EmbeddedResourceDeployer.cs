/*
 * Copies a resource embedded in the running assembly out to a file on disk. The overloads funnel
 * into the one taking a full destination path. That overload creates the destination folder if
 * needed, opens the manifest resource and hands both streams to StreamToFile. Any failure is
 * rethrown with the resource name in the message.
 */
using System;
using System.IO;
using System.Reflection;

namespace Sage.Install.Sparrow.Libraries
{
	/// <summary>
	/// Summary description for EmbeddedResourceDeployer.
	/// </summary>
	public sealed class EmbeddedResourceDeployer
	{
		private EmbeddedResourceDeployer(){}

		/// <summary>
		/// Uses the resource name itself as the output file name and passes false for
		/// bAlwaysDeploy.
		/// </summary>
		public static void DeployFile(string sResource, string sDestinationPath)
		{ DeployFile(sResource, sDestinationPath, sResource, false); }

		public static void DeployFile(string sResource, string sDestinationPath, string sOutputFilename, bool bAlwaysDeploy)
		{ DeployFile(sResource, Path.Combine(sDestinationPath, sOutputFilename), bAlwaysDeploy); }

		public static void DeployFile(string sResource, string sDestinationFQFile, bool bAlwaysDeploy)
		{
			try
			{
				bool bContinue = true;

				if(!bAlwaysDeploy)
					bContinue = File.Exists(sDestinationFQFile);

				if(bContinue)
				{
					if(!Directory.Exists(Path.GetDirectoryName(sDestinationFQFile)))
						Directory.CreateDirectory(Path.GetDirectoryName(sDestinationFQFile));
                
					Assembly execAssem = Assembly.GetExecutingAssembly();

					if(null != execAssem)
					{
						// Manifest resource names carry the namespace prefix, so a resource passed
						// as Setup.ini is looked up as Sage.Install.Sparrow.Setup.ini.
						string sInputFilename = "Sage.Install.Sparrow." + sResource;
						Stream sRead = execAssem.GetManifestResourceStream(sInputFilename);

						if(null != sRead)
						{
							// FileMode.Create overwrites an existing file at the destination.
							FileStream sWrite = new FileStream(sDestinationFQFile, FileMode.Create, FileAccess.Write);
					
							if(null != sWrite)
							{
								StreamToFile(sRead, sWrite);
							}
							else
							{
								//could not open stream for writing
								throw new ApplicationException(Resources.Errors.COULD_NOT_WRITE);
							}
						}
						else
						{
							//could not open resource stream for reading
							throw new ApplicationException(Resources.Errors.COULD_NOT_RETRIEVE);
						}
					}
				}
			}
			catch(Exception e)
			{
				throw new ApplicationException(String.Format(Resources.Errors.FILE_ACCESS_PROBLEM, sResource), e);
			}
		}

		/// <summary>
		/// Copies in 255-byte chunks until Read returns 0, then disposes both streams, so callers
		/// must not reuse them afterwards.
		/// </summary>
		private static void StreamToFile(Stream sRead, Stream sWrite)
		{
			const int BUFFER_SIZE = 255;
			byte[] buffer = new byte[BUFFER_SIZE];

			using(sRead)
			using(sWrite)
			{
				int iByteCount = sRead.Read(buffer, 0, BUFFER_SIZE);
	
				while(iByteCount > 0)
				{
					sWrite.Write(buffer, 0, iByteCount);
					iByteCount = sRead.Read(buffer, 0, BUFFER_SIZE);
				}

				sWrite.Flush();
			}
		}

	}
}
